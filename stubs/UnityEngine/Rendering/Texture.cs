// Stand-in for UnityEngine.Texture, Texture2D and RenderTexture (plain C#, no Unity): real pixel arrays, raw bytes and PNG files.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }
    public enum RenderTextureFormat { Default = 7, ARGB64 = 11 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public TextureWrapMode wrapModeU { get; set; }
        public TextureWrapMode wrapModeV { get; set; }
        public TextureWrapMode wrapMode { get { return wrapModeU; } set { wrapModeU = value; wrapModeV = value; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    /// <summary>Pixels are kept as Color32, row by row from the bottom-left corner, as Unity stores them.</summary>
    public sealed class Texture2D : Texture
    {
        Color32[] m_pixels;
        int m_width, m_height;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// mipChain is ignored and only the base level is kept, while Unity allocates mipmap levels
        /// when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_width = width; m_height = height;
            format = textureFormat;
            m_pixels = new Color32[width * height];
        }

        public override int width { get { return m_width; } set { throw new UnityException("Texture2D.width can not be set; use Reinitialize."); } }
        public override int height { get { return m_height; } set { throw new UnityException("Texture2D.height can not be set; use Reinitialize."); } }
        public TextureFormat format { get; private set; }

        int Wrap(int v, int size, TextureWrapMode mode)
        {
            if (mode == TextureWrapMode.Repeat) return ((v % size) + size) % size;
            return Mathf.Clamp(v, 0, size - 1);
        }

        public Color GetPixel(int x, int y) { return m_pixels[Wrap(y, m_height, wrapModeV) * m_width + Wrap(x, m_width, wrapModeU)]; }
        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_width || y >= m_height) return;
            m_pixels[y * m_width + x] = color;
        }
        public Color[] GetPixels() { return Array.ConvertAll(m_pixels, c => (Color)c); }
        public void SetPixels(Color[] colors) { CheckCount(colors.Length); for (int i = 0; i < m_pixels.Length; i++) m_pixels[i] = colors[i]; }
        public Color32[] GetPixels32() { return (Color32[])m_pixels.Clone(); }
        public void SetPixels32(Color32[] colors) { CheckCount(colors.Length); Array.Copy(colors, m_pixels, m_pixels.Length); }
        void CheckCount(int n)
        {
            if (n < m_pixels.Length) throw new UnityException("Texture2D.SetPixels: size of data to be filled was larger than the size of data available in the source array.");
        }

        /// <summary>
        /// This does nothing, because GetPixel and SetPixel read and write the same array, while
        /// Unity uploads the changes to the GPU here.
        /// </summary>
        public void Apply() { }

        /// <summary>Reads from the (blank) screen: the area becomes opaque black.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    SetPixel(destX + x, destY + y, Color.black);
        }

        /// <summary>4 bytes a pixel: a,r,g,b for ARGB32, else r,g,b,a; rows from the bottom.</summary>
        public byte[] GetRawTextureData()
        {
            // The data holds only the base level, while Unity's array also carries the smaller
            // levels when the texture has a mip chain.
            var data = new byte[m_pixels.Length * 4];
            for (int i = 0; i < m_pixels.Length; i++)
            {
                Color32 c = m_pixels[i];
                int o = i * 4;
                if (format == TextureFormat.ARGB32) { data[o] = c.a; data[o + 1] = c.r; data[o + 2] = c.g; data[o + 3] = c.b; }
                else { data[o] = c.r; data[o + 1] = c.g; data[o + 2] = c.b; data[o + 3] = c.a; }
            }
            return data;
        }

        public void LoadRawTextureData(byte[] data)
        {
            if (data == null || data.Length < m_pixels.Length * 4)
                throw new UnityException("LoadRawTextureData: not enough data provided (will result in overread).");
            for (int i = 0; i < m_pixels.Length; i++)
            {
                int o = i * 4;
                m_pixels[i] = format == TextureFormat.ARGB32 ? new Color32(data[o + 1], data[o + 2], data[o + 3], data[o]) : new Color32(data[o], data[o + 1], data[o + 2], data[o + 3]);
            }
        }

        // ---- PNG ----
        public byte[] EncodeToPNG() { return Png.Encode(m_width, m_height, m_pixels); }

        /// <summary>Replaces size and pixels with a PNG's (8-bit RGB or RGBA, not interlaced); false if it cannot be read.</summary>
        public bool LoadImage(byte[] data)
        {
            // Only PNG is read, so JPG data, which Unity's LoadImage also accepts, returns false
            // here.
            if (!Png.TryDecode(data, out int w, out int h, out Color32[] pixels)) return false;
            m_width = w; m_height = h; m_pixels = pixels;
            format = TextureFormat.ARGB32;
            return true;
        }

        internal void CopyRegion(int srcX, int srcY, int w, int h, Texture2D dst, int dstX, int dstY)
        {
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int sx = srcX + x, sy = srcY + y, dx = dstX + x, dy = dstY + y;
                    if (sx < 0 || sy < 0 || sx >= m_width || sy >= m_height || dx < 0 || dy < 0 || dx >= dst.m_width || dy >= dst.m_height) continue;
                    dst.m_pixels[dy * dst.m_width + dx] = m_pixels[sy * m_width + sx];
                }
        }
    }

    public sealed class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width; this.height = height; this.depth = depth; this.format = format;
        }

        /// <summary>
        /// The value is only stored, and ReadPixels ignores it and writes black, while in Unity it
        /// is the target that ReadPixels reads from.
        /// </summary>
        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public bool useMipMap { get; set; }
        public int antiAliasing { get; set; } = 1;
        /// <summary>
        /// No GPU surface is made, so Create always reports success and Release frees nothing,
        /// unlike Unity.
        /// </summary>
        public bool Create() { return true; }
        public void Release() { }
    }

    /// <summary>A minimal PNG writer (RGBA, 8 bits, filter 0) and reader (RGB/RGBA, 8 bits, any filter, not interlaced).</summary>
    internal static class Png
    {
        static readonly byte[] s_signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        static readonly uint[] s_crcTable = MakeCrcTable();

        static uint[] MakeCrcTable()
        {
            var t = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                t[n] = c;
            }
            return t;
        }

        static uint Crc(byte[] type, byte[] data)
        {
            uint c = 0xFFFFFFFFu;
            foreach (byte b in type) c = s_crcTable[(c ^ b) & 0xFF] ^ (c >> 8);
            foreach (byte b in data) c = s_crcTable[(c ^ b) & 0xFF] ^ (c >> 8);
            return c ^ 0xFFFFFFFFu;
        }

        static void WriteUInt(Stream s, uint v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }
        static uint ReadUInt(byte[] b, int o) { return (uint)(b[o] << 24 | b[o + 1] << 16 | b[o + 2] << 8 | b[o + 3]); }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] t = System.Text.Encoding.ASCII.GetBytes(type);
            WriteUInt(s, (uint)data.Length);
            s.Write(t, 0, 4);
            s.Write(data, 0, data.Length);
            WriteUInt(s, Crc(t, data));
        }

        public static byte[] Encode(int width, int height, Color32[] pixels)
        {
            var raw = new byte[height * (1 + width * 4)];
            for (int row = 0; row < height; row++)
            {
                int o = row * (1 + width * 4) + 1, y = height - 1 - row; // PNG rows go top-down
                for (int x = 0; x < width; x++, o += 4)
                {
                    Color32 c = pixels[y * width + x];
                    raw[o] = c.r; raw[o + 1] = c.g; raw[o + 2] = c.b; raw[o + 3] = c.a;
                }
            }
            var ihdr = new MemoryStream();
            WriteUInt(ihdr, (uint)width); WriteUInt(ihdr, (uint)height);
            ihdr.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5); // 8 bits, RGBA, deflate, filter set 0, no interlace
            var idat = new MemoryStream();
            using (var z = new ZLibStream(idat, CompressionLevel.Fastest, true)) z.Write(raw, 0, raw.Length);
            var png = new MemoryStream();
            png.Write(s_signature, 0, 8);
            WriteChunk(png, "IHDR", ihdr.ToArray());
            WriteChunk(png, "IDAT", idat.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        public static bool TryDecode(byte[] data, out int width, out int height, out Color32[] pixels)
        {
            width = height = 0; pixels = null;
            try
            {
                if (data == null || data.Length < 8) return false;
                for (int i = 0; i < 8; i++) if (data[i] != s_signature[i]) return false;
                int colorType = -1;
                var idat = new MemoryStream();
                for (int p = 8; p + 8 <= data.Length;)
                {
                    int len = (int)ReadUInt(data, p);
                    string type = System.Text.Encoding.ASCII.GetString(data, p + 4, 4);
                    int body = p + 8;
                    if (type == "IHDR")
                    {
                        width = (int)ReadUInt(data, body); height = (int)ReadUInt(data, body + 4);
                        if (data[body + 8] != 8 || data[body + 12] != 0) return false; // 8-bit, not interlaced only
                        colorType = data[body + 9];
                    }
                    else if (type == "IDAT") idat.Write(data, body, len);
                    else if (type == "IEND") break;
                    p = body + len + 4;
                }
                if (colorType != 2 && colorType != 6) return false;
                int bpp = colorType == 6 ? 4 : 3, stride = width * bpp;
                var raw = new MemoryStream();
                idat.Position = 0;
                using (var z = new ZLibStream(idat, CompressionMode.Decompress)) z.CopyTo(raw);
                byte[] src = raw.ToArray();
                if (src.Length < height * (stride + 1)) return false;
                var prev = new byte[stride];
                var cur = new byte[stride];
                pixels = new Color32[width * height];
                for (int row = 0; row < height; row++)
                {
                    int o = row * (stride + 1), filter = src[o];
                    for (int i = 0; i < stride; i++)
                    {
                        int a = i >= bpp ? cur[i - bpp] : 0, b = prev[i], c = i >= bpp ? prev[i - bpp] : 0, x = src[o + 1 + i];
                        switch (filter)
                        {
                            case 0: break;
                            case 1: x += a; break;
                            case 2: x += b; break;
                            case 3: x += (a + b) / 2; break;
                            case 4:
                                int pa = Math.Abs(b - c), pb = Math.Abs(a - c), pc = Math.Abs(a + b - 2 * c);
                                x += pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
                                break;
                            default: return false;
                        }
                        cur[i] = (byte)x;
                    }
                    int y = height - 1 - row;
                    for (int px = 0; px < width; px++)
                    {
                        int q = px * bpp;
                        pixels[y * width + px] = new Color32(cur[q], cur[q + 1], cur[q + 2], bpp == 4 ? cur[q + 3] : (byte)255);
                    }
                    var t = prev; prev = cur; cur = t;
                }
                return true;
            }
            catch (Exception) { width = height = 0; pixels = null; return false; }
        }
    }
}
