// Stand-in for Unity's rendering objects: Shader, Material, Mesh, MeshFilter, Renderer, MeshRenderer, SkinnedMeshRenderer,
// Graphics, Camera, Light, AudioListener, Canvas, CanvasGroup. They keep their settings and draw nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Shader : Object
    {
        /// <summary>
        /// Any name gives a new Shader here, a fresh one on each call, while Unity returns null
        /// when no shader of that name exists.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public partial class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source) { name = source.name; CopyPropertiesFromMaterial(source); shader = source.shader; }

        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        T Get<T>(string n, T fallback) { return props.TryGetValue(n, out var v) && v is T t ? t : fallback; }

        public void SetFloat(string n, float v) { props[n] = v; }
        public float GetFloat(string n) { return props.TryGetValue(n, out var v) ? v is int i ? i : v is float f ? f : 0f : 0f; }
        public void SetInt(string n, int v) { props[n] = (float)v; }
        public int GetInt(string n) { return (int)GetFloat(n); }
        public void SetColor(string n, Color v) { props[n] = v; }
        public Color GetColor(string n) { return props.TryGetValue(n, out var v) ? v is Color c ? c : v is Vector4 w ? (Color)w : default : default; }
        public void SetVector(string n, Vector4 v) { props[n] = v; }
        public Vector4 GetVector(string n) { return props.TryGetValue(n, out var v) ? v is Vector4 w ? w : v is Color c ? (Vector4)c : default : default; }
        public void SetTexture(string n, Texture v) { props[n] = v; }
        public Texture GetTexture(string n) { return Get<Texture>(n, null); }
        public void SetTextureOffset(string n, Vector2 v) { props[n + "_ST.offset"] = v; }
        public Vector2 GetTextureOffset(string n) { return Get(n + "_ST.offset", Vector2.zero); }
        public void SetTextureScale(string n, Vector2 v) { props[n + "_ST.scale"] = v; }
        public Vector2 GetTextureScale(string n) { return Get(n + "_ST.scale", Vector2.one); }

        public string GetTag(string tag, bool searchFallbacks) { return GetTag(tag, searchFallbacks, ""); }
        /// <summary>
        /// This always gives defaultValue because no shader tags are kept, while Unity looks the
        /// tag up in the shader.
        /// </summary>
        public string GetTag(string tag, bool searchFallbacks, string defaultValue) { return defaultValue; }

        public void CopyPropertiesFromMaterial(Material m)
        {
            props.Clear(); foreach (var p in m.props) props[p.Key] = p.Value;
        }
        protected internal override Object CloneAsset() { var m = new Material(this); return m; }
    }

    public partial class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        public Mesh() { }
        public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); RecalculateBounds(); } }
        /// <summary>
        /// These arrays are stored and returned as they are, so editing a returned array edits the
        /// mesh, while Unity copies them on get and set. Unity also recalculates bounds when
        /// triangles are assigned, while here only assigning vertices does.
        /// </summary>
        public int[] triangles { get; set; } = new int[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Bounds bounds { get; set; }

        public void RecalculateBounds()
        {
            if (verts.Length == 0) { bounds = default; return; }
            var b = new Bounds(verts[0], Vector3.zero);
            foreach (var v in verts) b.Encapsulate(v);
            bounds = b;
        }
        public void RecalculateNormals()
        {
            var n = new Vector3[verts.Length];
            var t = triangles;
            for (int i = 0; i + 2 < t.Length; i += 3)
            {
                var f = Vector3.Cross(verts[t[i + 1]] - verts[t[i]], verts[t[i + 2]] - verts[t[i]]);
                n[t[i]] += f; n[t[i + 1]] += f; n[t[i + 2]] += f;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            normals = n;
        }
        protected internal override Object CloneAsset()
        {
            var m = (Mesh)base.CloneAsset();
            m.verts = (Vector3[])verts.Clone();
            return m;
        }

        // Simple real meshes for GameObject.CreatePrimitive.
        internal static Mesh Primitive(PrimitiveType type)
        {
            var m = new Mesh { name = type.ToString() };
            switch (type)
            {
                case PrimitiveType.Quad:
                    m.vertices = new[] { new Vector3(-0.5f, -0.5f, 0), new Vector3(0.5f, -0.5f, 0), new Vector3(-0.5f, 0.5f, 0), new Vector3(0.5f, 0.5f, 0) };
                    m.uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };
                    m.triangles = new[] { 0, 3, 1, 3, 0, 2 };
                    break;
                case PrimitiveType.Plane:
                    m.vertices = new[] { new Vector3(-5, 0, -5), new Vector3(5, 0, -5), new Vector3(-5, 0, 5), new Vector3(5, 0, 5) };
                    m.uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };
                    m.triangles = new[] { 0, 2, 3, 0, 3, 1 };
                    break;
                // Sphere, capsule and cylinder all come from the 24 corners of a cube pushed onto
                // a ball, and the capsule and cylinder are that ball stretched to height 2. The
                // plane is a single 10 by 10 quad. Unity's built-in meshes have many more vertices
                // and their true shapes.
                default:
                    var v = new List<Vector3>(); var t = new List<int>(); var uv = new List<Vector2>();
                    Vector3[] dirs = { Vector3.right, -Vector3.right, Vector3.up, -Vector3.up, Vector3.forward, -Vector3.forward };
                    foreach (var d in dirs)
                    {
                        var u = Mathf.Abs(d.y) > 0.5f ? Vector3.right : Vector3.up;
                        var s = Vector3.Cross(d, u);
                        int b = v.Count;
                        v.Add((d - s - u) * 0.5f); v.Add((d + s - u) * 0.5f); v.Add((d + s + u) * 0.5f); v.Add((d - s + u) * 0.5f);
                        uv.Add(new Vector2(0, 0)); uv.Add(new Vector2(1, 0)); uv.Add(new Vector2(1, 1)); uv.Add(new Vector2(0, 1));
                        t.AddRange(new[] { b, b + 2, b + 1, b, b + 3, b + 2 });
                    }
                    if (type != PrimitiveType.Cube)
                    {
                        float sy = type == PrimitiveType.Sphere ? 1f : 2f;
                        for (int i = 0; i < v.Count; i++) { var p = v[i].normalized * 0.5f; v[i] = new Vector3(p.x, p.y * sy, p.z); }
                    }
                    m.vertices = v.ToArray(); m.triangles = t.ToArray(); m.uv = uv.ToArray();
                    break;
            }
            m.RecalculateNormals();
            m.RecalculateBounds();
            return m;
        }
    }

    public partial class MeshFilter : Component
    {
        Mesh shared;
        public Mesh sharedMesh { get { return shared; } set { shared = value; } }
        public Mesh mesh
        {
            get { if (shared != null && !instanced) { shared = (Mesh)shared.CloneAsset(); instanced = true; } return shared; }
            set { shared = value; instanced = true; }
        }
        bool instanced;
    }

    public partial class Renderer : Component
    {
        Material[] shared = new Material[0];
        bool instanced;

        public Material sharedMaterial { get { return shared.Length > 0 ? shared[0] : null; } set { if (shared.Length == 0) shared = new Material[1]; else shared = (Material[])shared.Clone(); shared[0] = value; instanced = false; } }
        public Material material
        {
            get { Instance(); return shared.Length > 0 ? shared[0] : null; }
            set { if (shared.Length == 0) shared = new Material[1]; else shared = (Material[])shared.Clone(); shared[0] = value; }
        }
        public Material[] materials { get { Instance(); return (Material[])shared.Clone(); } set { shared = (Material[])value.Clone(); instanced = true; } }
        void Instance()
        {
            if (instanced) return;
            shared = shared.Select(m => m == null ? null : (Material)Instantiate(m)).ToArray();
            foreach (var m in shared) if (m != null) m.name = m.name.Replace("(Clone)", " (Instance)");
            instanced = true;
        }
        internal static Bounds WorldBounds(Transform t, Bounds local)
        {
            var min = local.min; var max = local.max;
            var b = new Bounds(t.TransformPoint(min), Vector3.zero);
            for (int i = 1; i < 8; i++)
                b.Encapsulate(t.TransformPoint(new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z)));
            return b;
        }
    }

    public partial class MeshRenderer : Renderer { }

    public partial class SkinnedMeshRenderer : Renderer { }

    public static partial class Graphics
    {
        // No drawing: a blit only carries real pixels from a Texture2D into a render texture, so ReadPixels can read them back.
        public static void Blit(Texture source, RenderTexture dest) { Carry(source, dest); }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { Carry(source, dest); }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { Carry(source, dest); }
        static void Carry(Texture source, RenderTexture dest)
        {
            if (dest == null) return;
            dest.pixels = source is Texture2D t ? t : source is RenderTexture r ? r.pixels : null;
        }
    }

    public partial class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public int cullingMask { get; set; } = -1;
        public int eventMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }
        public int targetDisplay { get; set; }
        public bool usePhysicalProperties { get; set; }
        public Vector2 sensorSize { get; set; } = new Vector2(36f, 24f);
        public float focalLength { get; set; } = 50f;
        public int iso { get; set; } = 200;
        public float shutterSpeed { get; set; } = 0.005f;
        public float aperture { get; set; } = 16f;
        public float focusDistance { get; set; } = 10f;
        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
        public float aspect { get { return pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; } }

        /// <summary>
        /// This draws nothing, so targetTexture is left as it was, while Unity renders the scene
        /// into it.
        /// </summary>
        public void Render() { }

        public Ray ScreenPointToRay(Vector3 p)
        {
            var near = ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane));
            var far = ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane + 1f));
            // A perspective ray starts at the camera position here, while Unity starts it on the
            // near clip plane.
            return new Ray(orthographic ? near : transform.position, orthographic ? transform.forward : far - near);
        }
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float nx = p.x / pixelWidth * 2f - 1f, ny = p.y / pixelHeight * 2f - 1f;
            float h = orthographic ? orthographicSize : MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * p.z;
            return transform.position + transform.rotation * new Vector3(nx * h * aspect, ny * h, p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            var l = Quaternion.Inverse(transform.rotation) * (w - transform.position);
            float h = orthographic ? orthographicSize : MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * l.z;
            if (h == 0f) return new Vector3(0, 0, l.z);
            return new Vector3((l.x / (h * aspect) + 1f) * 0.5f * pixelWidth, (l.y / h + 1f) * 0.5f * pixelHeight, l.z);
        }
    }

    public partial class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public float spotAngle { get; set; } = 30f;
        public LightShadows shadows { get; set; }
    }

    public enum LightType { Spot, Directional, Point, Area, Rectangle = 3, Disc }
    public enum LightShadows { None, Hard, Soft }

    public partial class AudioListener : Behaviour { }

    [RequireComponent(typeof(RectTransform))]
    public partial class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
        public int targetDisplay { get; set; }
        public Camera worldCamera { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public Vector2 renderingDisplaySize
        {
            get { var d = Display.displays[Math.Clamp(targetDisplay, 0, Display.displays.Length - 1)]; return new Vector2(d.renderingWidth, d.renderingHeight); }
        }
        public Canvas rootCanvas
        {
            get { var c = this; for (var t = transform.parent; t != null; t = t.parent) { var p = t.GetComponent<Canvas>(); if (p != null) c = p; } return c; }
        }
        /// <summary>
        /// This does nothing, while Unity runs the pending layout and geometry updates of every
        /// canvas.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }

    public partial class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }
}
