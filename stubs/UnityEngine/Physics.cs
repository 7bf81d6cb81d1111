// Stand-in for Unity's colliders, Physics, RaycastHit and LayerMask: ray tests against collider bounds in world space, no simulation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public partial class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds { get { return Renderer.WorldBounds(transform, new Bounds(center, size)); } }
    }

    public partial class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public override Bounds bounds { get { return Renderer.WorldBounds(transform, new Bounds(center, Vector3.one * radius * 2f)); } }
    }

    public partial class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public override Bounds bounds { get { return Renderer.WorldBounds(transform, new Bounds(center, new Vector3(radius * 2f, height, radius * 2f))); } }
    }

    public partial class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public override Bounds bounds { get { return sharedMesh == null ? base.bounds : Renderer.WorldBounds(transform, sharedMesh.bounds); } }
    }

    public partial struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static partial class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, float.PositiveInfinity, DefaultRaycastLayers); }
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in World.FindObjects(typeof(Collider), false))
            {
                if (!c.enabled || ((1 << c.gameObject.layer) & layerMask) == 0) continue;
                // Each collider is tested by its world axis-aligned bounds, not its shape, and the
                // hit normal is the reversed ray direction. Unity tests the collider's actual
                // shape and reports the surface normal at the hit.
                if (c.bounds.IntersectRay(ray, out float d) && d <= maxDistance)
                    hits.Add(new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d), normal = -ray.direction });
            }
            return hits.ToArray();
        }
    }

    [Serializable]
    public partial struct LayerMask
    {
        static readonly string[] builtIn = new string[32];
        static readonly string[] names = new string[32];
        static LayerMask() { builtIn[0] = "Default"; builtIn[1] = "TransparentFX"; builtIn[2] = "Ignore Raycast"; builtIn[4] = "Water"; builtIn[5] = "UI"; ResetNames(); }

        int m_Mask;
        public int value { get { return m_Mask; } set { m_Mask = value; } }
        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }

        public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }

        // Host-facing: the layers the project's scene defines.
        public static void SetLayerName(int layer, string name) { names[layer] = name; }
        internal static void ResetNames() { Array.Copy(builtIn, names, 32); }
    }
}
