// Stand-in for Unity's UnityEngine.Texture, Texture2D, RenderTexture, Cubemap, WebCamTexture, Sprite and ImageConversion:
// Texture2D holds real RGBA32 pixels (PNG/JPG through StbImageSharp and StbImageWriteSharp); render textures hold sizes and no drawing;
// one webcam, whose frames are blank.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public partial class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public partial class Texture2D : Texture
    {
        internal byte[] data;
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        /// <summary>
        /// The format is only recorded, and mipChain and linear are ignored: data always holds four
        /// RGBA bytes per pixel. Unity sizes a texture's storage by its format and mip levels.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            format = textureFormat;
            Allocate(width, height);
        }
        void Allocate(int w, int h)
        {
            base.width = Math.Max(w, 0);
            base.height = Math.Max(h, 0);
            data = new byte[base.width * base.height * 4];
        }
        public override int width { get { return base.width; } set { } }
        public override int height { get { return base.height; } set { } }

        int Index(int x, int y)
        {
            x = Math.Clamp(x, 0, Math.Max(width - 1, 0));
            y = Math.Clamp(y, 0, Math.Max(height - 1, 0));
            return (y * width + x) * 4;
        }
        public Color GetPixel(int x, int y) { return GetPixel32(x, y); }
        Color32 GetPixel32(int x, int y)
        {
            if (data.Length == 0) return new Color32(0, 0, 0, 0);
            int i = Index(x, y);
            return new Color32(data[i], data[i + 1], data[i + 2], data[i + 3]);
        }
        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height) return;
            Color32 c = color; int i = (y * width + x) * 4;
            data[i] = c.r; data[i + 1] = c.g; data[i + 2] = c.b; data[i + 3] = c.a;
        }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = GetPixel32(x + i, y + j);
            return r;
        }
        public Color32[] GetPixels32()
        {
            var r = new Color32[width * height];
            for (int i = 0; i < r.Length; i++) r[i] = new Color32(data[i * 4], data[i * 4 + 1], data[i * 4 + 2], data[i * 4 + 3]);
            return r;
        }
        public void SetPixels(Color[] colors) { SetPixels(0, 0, width, height, colors); }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }
        public void SetPixels32(Color32[] colors)
        {
            for (int i = 0; i < colors.Length && i * 4 < data.Length; i++) { data[i * 4] = colors[i].r; data[i * 4 + 1] = colors[i].g; data[i * 4 + 2] = colors[i].b; data[i * 4 + 3] = colors[i].a; }
        }
        /// <summary>
        /// Empty in this stub, since pixel writes already land in data. Unity's Apply uploads the
        /// changed pixels to the GPU.
        /// </summary>
        public void Apply() { }
        public byte[] GetRawTextureData() { return (byte[])data.Clone(); }
        public void LoadRawTextureData(byte[] bytes) { Array.Copy(bytes, data, Math.Min(bytes.Length, data.Length)); }

        // Images are stored bottom row first, as in Unity.
        public bool LoadImage(byte[] bytes) { return LoadImage(bytes, false); }
        /// <summary>
        /// markNonReadable is ignored here, so pixels stay readable afterwards. In Unity, true
        /// makes later pixel reads fail.
        /// </summary>
        public bool LoadImage(byte[] bytes, bool markNonReadable)
        {
            StbImageSharp.ImageResult img;
            try { img = StbImageSharp.ImageResult.FromMemory(bytes, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            Allocate(img.Width, img.Height);
            int row = img.Width * 4;
            for (int y = 0; y < img.Height; y++) Array.Copy(img.Data, (img.Height - 1 - y) * row, data, y * row, row);
            return true;
        }
        internal byte[] TopDown()
        {
            var r = new byte[data.Length]; int row = width * 4;
            for (int y = 0; y < height; y++) Array.Copy(data, (height - 1 - y) * row, r, y * row, row);
            return r;
        }
        public byte[] EncodeToPNG() { return ImageConversion.EncodeToPNG(this); }
        public byte[] EncodeToJPG() { return ImageConversion.EncodeToJPG(this, 75); }

        public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            var src = RenderTexture.active?.pixels;
            if (src == null) return;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y;
                    if (sx < 0 || sy < 0 || sx >= src.width || sy >= src.height) continue;
                    SetPixel(destX + x, destY + y, src.GetPixel(sx, sy));
                }
        }

        protected internal override Object CloneAsset()
        {
            var t = (Texture2D)base.CloneAsset();
            t.data = (byte[])data.Clone();
            return t;
        }
    }

    public static partial class ImageConversion
    {
        public static byte[] EncodeToPNG(Texture2D tex)
        {
            using var ms = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WritePng(tex.TopDown(), tex.width, tex.height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
            return ms.ToArray();
        }
        public static byte[] EncodeToJPG(Texture2D tex, int quality)
        {
            using var ms = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WriteJpg(tex.TopDown(), tex.width, tex.height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms, quality);
            return ms.ToArray();
        }
    }

    public partial class RenderTexture : Texture
    {
        static readonly List<RenderTexture> temporaries = new List<RenderTexture>();
        // Pixels another stand-in put here (a video frame, a blit of a Texture2D); null while nothing was drawn.
        internal Texture2D pixels;

        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width; this.height = height; this.depth = depth; this.format = format;
        }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }

        /// <summary>
        /// Allocates nothing and always reports success, where Unity creates the GPU resource.
        /// </summary>
        public bool Create() { return true; }
        public void Release() { pixels = null; }

        public static RenderTexture GetTemporary(int width, int height) { return GetTemporary(width, height, 0, RenderTextureFormat.Default); }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return GetTemporary(width, height, depthBuffer, RenderTextureFormat.Default); }
        /// <summary>
        /// Always builds a new render texture. Unity hands back a pooled one with matching settings
        /// when it has one.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            var rt = new RenderTexture(width, height, depthBuffer, format);
            rt.Create();
            temporaries.Add(rt);
            return rt;
        }
        public static void ReleaseTemporary(RenderTexture temp) { if (temp == null) return; temp.Release(); temporaries.Remove(temp); }
    }

    public partial class Cubemap : Texture
    {
        readonly Color[][] faces = new Color[6][];
        public TextureFormat format { get; private set; }
        public Cubemap(int width, TextureFormat format, bool mipChain)
        {
            this.width = width; height = width; this.format = format;
            for (int i = 0; i < 6; i++) faces[i] = new Color[width * width];
        }
        public void SetPixels(Color[] colors, CubemapFace face) { faces[(int)face] = (Color[])colors.Clone(); }
        public void Apply() { }
    }

    public partial struct WebCamDevice
    {
        public string name { get; internal set; }
    }

    // The machine has one camera; played, it gives blank frames of the size asked for.
    public partial class WebCamTexture : Texture
    {
        public WebCamTexture() { }
        public static WebCamDevice[] devices { get { return new[] { new WebCamDevice { name = "Webcam stand-in" } }; } }
        public string deviceName { get; set; }
        public int requestedWidth { get; set; }
        public int requestedHeight { get; set; }
        public float requestedFPS { get; set; }
        public bool isPlaying { get; private set; }
        public void Play()
        {
            if (!string.IsNullOrEmpty(deviceName) && Array.FindIndex(devices, d => d.name == deviceName) < 0) { Debug.LogWarning("WebCamTexture: no camera device '" + deviceName + "'"); return; }
            width = requestedWidth;
            height = requestedHeight;
            isPlaying = true;
        }
        public void Stop() { isPlaying = false; }
    }

    public partial class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture != null ? texture.name : "" };
        }
    }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20, R8 = 63 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, ARGB2101010 = 8, DefaultHDR = 9, ARGB64 = 10, ARGBFloat = 11, RGFloat = 12, RGHalf = 13, RFloat = 14, RHalf = 15, R8 = 16, ARGBInt = 17, RGInt = 18, RInt = 19, BGRA32 = 20, RGB111110Float = 22, RG32 = 23, RGBAUShort = 24, RG16 = 25, BGRA10101010_XR = 26, BGR101010_XR = 27, R16 = 28 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum CubemapFace { Unknown = -1, PositiveX, NegativeX, PositiveY, NegativeY, PositiveZ, NegativeZ }
}
