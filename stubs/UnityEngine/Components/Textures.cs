// Stand-in for the Unity engine's Texture, Texture2D, RenderTexture and Sprite (UnityEngine): real pixels in memory, nothing on a GPU.
using System;
using Unity.Collections;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }
    public enum TextureWrapMode { Clamp = 1 }

    // Pixels are 8 bits a channel (Color32), row by row from the bottom-left, index y * width + x.
    public class Texture : Object
    {
        internal Color32[] m_Pixels = new Color32[0];
        int m_Width, m_Height;

        protected Texture() { }

        // Setting width or height reallocates the pixels, keeping those in the overlap (also on a Texture2D,
        // where Unity itself throws).
        public virtual int width { get => m_Width; set => Reallocate(value, m_Height); }
        public virtual int height { get => m_Height; set => Reallocate(m_Width, value); }
        public TextureWrapMode wrapMode { get; set; }

        internal void Reallocate(int w, int h)
        {
            w = Math.Max(0, w);
            h = Math.Max(0, h);
            var p = new Color32[w * h];
            for (int y = 0; y < Math.Min(h, m_Height); y++)
            {
                Array.Copy(m_Pixels, y * m_Width, p, y * w, Math.Min(w, m_Width));
            }
            m_Pixels = p;
            m_Width = w;
            m_Height = h;
        }

        internal bool InBounds(int x, int y) => x >= 0 && y >= 0 && x < m_Width && y < m_Height;

        // Coordinates outside wrap or clamp by wrapMode.
        internal Color32 Read(int x, int y)
        {
            if (m_Width == 0 || m_Height == 0)
            {
                return default;
            }
            if (wrapMode == TextureWrapMode.Clamp)
            {
                x = Math.Clamp(x, 0, m_Width - 1);
                y = Math.Clamp(y, 0, m_Height - 1);
            }
            else
            {
                x = ((x % m_Width) + m_Width) % m_Width;
                y = ((y % m_Height) + m_Height) % m_Height;
            }
            return m_Pixels[y * m_Width + x];
        }

        internal void Fill(Color32 c) => Array.Fill(m_Pixels, c);
    }

    public sealed class Texture2D : Texture
    {
        Texture2D() : this(1, 1) { }

        // A new texture is transparent black.
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat;
            Reallocate(width, height);
        }

        public TextureFormat format { get; }

        public Color GetPixel(int x, int y) => Read(x, y);

        // Out of bounds writes are ignored.
        public void SetPixel(int x, int y, Color color)
        {
            if (InBounds(x, y))
            {
                m_Pixels[y * width + x] = Convert(color);
            }
        }

        public Color[] GetPixels(int miplevel = 0) => Array.ConvertAll(m_Pixels, c => (Color)c);

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight, int miplevel = 0)
        {
            var result = new Color[Math.Max(0, blockWidth) * Math.Max(0, blockHeight)];
            if (!BlockInBounds(x, y, blockWidth, blockHeight))
            {
                return result;
            }
            for (int j = 0; j < blockHeight; j++)
            {
                for (int i = 0; i < blockWidth; i++)
                {
                    result[j * blockWidth + i] = m_Pixels[(y + j) * width + x + i];
                }
            }
            return result;
        }

        public void SetPixels(Color[] colors, int miplevel = 0) => SetPixels(0, 0, width, height, colors, miplevel);

        // A block reaching outside the texture is refused with an error, as in Unity.
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors, int miplevel = 0)
        {
            if (colors == null || colors.Length < blockWidth * blockHeight)
            {
                throw new ArgumentException("SetPixels: size of data to be filled was larger than array");
            }
            if (!BlockInBounds(x, y, blockWidth, blockHeight))
            {
                return;
            }
            for (int j = 0; j < blockHeight; j++)
            {
                for (int i = 0; i < blockWidth; i++)
                {
                    m_Pixels[(y + j) * width + x + i] = Convert(colors[j * blockWidth + i]);
                }
            }
        }

        // The pixels held here are the texture; there is no GPU copy to upload.
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

        // Copies from RenderTexture.active (nothing happens when none is active: there is no screen);
        // the part of the rectangle outside either texture is skipped.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            RenderTexture src = RenderTexture.active;
            if (src == null)
            {
                return;
            }
            int sx0 = (int)source.x, sy0 = (int)source.y, w = (int)source.width, h = (int)source.height;
            for (int j = 0; j < h; j++)
            {
                for (int i = 0; i < w; i++)
                {
                    if (src.InBounds(sx0 + i, sy0 + j) && InBounds(destX + i, destY + j))
                    {
                        m_Pixels[(destY + j) * width + destX + i] = src.m_Pixels[(sy0 + j) * src.width + sx0 + i];
                    }
                }
            }
        }

        // A view on the pixels: writes through it change the texture. Only Color32 is supported.
        public NativeArray<T> GetPixelData<T>(int mipLevel) where T : struct
        {
            if (typeof(T) != typeof(Color32))
            {
                throw new NotSupportedException("GetPixelData stand-in supports Color32 only");
            }
            return new NativeArray<T>((T[])(object)m_Pixels, 0, m_Pixels.Length);
        }

        Color32 Convert(Color c)
        {
            Color32 p = c;
            if (format == TextureFormat.RGB24)
            {
                p.a = 255;
            }
            return p;
        }

        bool BlockInBounds(int x, int y, int w, int h)
        {
            if (x < 0 || y < 0 || w < 0 || h < 0 || x + w > width || y + h > height)
            {
                Debug.LogError("Texture rectangle is out of bounds (" + x + " + " + w + " > " + width + " or " + y + " + " + h + " > " + height + ")");
                return false;
            }
            return true;
        }
    }

    public class RenderTexture : Texture
    {
        // Where Texture2D.ReadPixels reads from.
        public static RenderTexture active { get; set; }

        RenderTexture() { }

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.depth = depth;
            this.format = format;
            Reallocate(width, height);
        }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
    }

    public sealed class Sprite : Object
    {
        Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        // In pixels from the rect's bottom-left corner.
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;

        // pivot is normalized (0..1) as in Unity.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
            => new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
    }
}
