// Stand-in of Unity's asset types: textures, sprites, fonts, text assets and materials (Unity engine stand-in).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public class Texture : Object
    {
        public virtual int width => 0;
        public virtual int height => 0;
    }

    public class Texture2D : Texture
    {
        private int m_Width;
        private int m_Height;
        private Color32[] m_Pixels;

        public Texture2D()
            : this(1, 1)
        {
        }

        public Texture2D(int width, int height)
            : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            if (width < 0 || height < 0)
            {
                throw new ArgumentException("Texture dimensions must not be negative.");
            }
            m_Width = width;
            m_Height = height;
            format = textureFormat;
            m_Pixels = new Color32[width * height];
        }

        public TextureFormat format { get; private set; }

        public override int width => m_Width;

        public override int height => m_Height;

        public Color GetPixel(int x, int y)
        {
            if (m_Width == 0 || m_Height == 0)
            {
                return Color.clear;
            }
            // Coordinates out of range always wrap around here, as on a repeating texture, whereas
            // Unity clamps or repeats them by the texture's wrap mode, which this stub lacks. For
            // a texture 4 pixels wide, x = -1 reads column 3 and x = 5 reads column 1.
            x = ((x % m_Width) + m_Width) % m_Width;
            y = ((y % m_Height) + m_Height) % m_Height;
            return m_Pixels[y * m_Width + x];
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null)
            {
                throw new ArgumentNullException(nameof(colors));
            }
            int n = Math.Min(colors.Length, m_Pixels.Length);
            for (int i = 0; i < n; i++)
            {
                m_Pixels[i] = colors[i];
            }
        }

        public void ReadPixels(Rect source, int destX, int destY)
        {
            int w = (int)source.width;
            int h = (int)source.height;
            // Unity copies these pixels from the active render target. This stub has no screen, so
            // it fills the covered area with opaque white and drops any part that falls outside
            // the texture.
            Color32 screen = Color.white;
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    int px = destX + x;
                    int py = destY + y;
                    if (px >= 0 && py >= 0 && px < m_Width && py < m_Height)
                    {
                        m_Pixels[py * m_Width + px] = screen;
                    }
                }
            }
        }

        /// <summary>
        /// The body is empty in this stub. Unity uploads the pixels to the GPU here and, with
        /// makeNoLongerReadable, frees the CPU copy. Here the pixels stay readable and both
        /// arguments are ignored.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
        {
        }

        internal override Object CloneAsset()
        {
            var copy = (Texture2D)base.CloneAsset();
            copy.m_Pixels = (Color32[])m_Pixels.Clone();
            return copy;
        }

        public byte[] EncodeToPNG()
        {
            return PngWriter.Encode(m_Width, m_Height, m_Pixels);
        }

        public byte[] EncodeToJPG(int quality = 75)
        {
            // Unity returns JPEG data at the given quality. This stub ignores quality and returns
            // the same PNG bytes as EncodeToPNG.
            return EncodeToPNG();
        }
    }

    /// <summary>
    /// Unlike Unity's Sprite, this stub class has no members, such as its texture or rect.
    /// </summary>
    public class Sprite : Object
    {
    }

    public class Font : Object
    {
    }

    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;

        public TextAsset()
            : this(string.Empty)
        {
        }

        public TextAsset(string text)
        {
            m_Bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
        }

        internal TextAsset(byte[] bytes)
        {
            m_Bytes = bytes ?? new byte[0];
        }

        public string text
        {
            get
            {
                int start = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, start, m_Bytes.Length - start);
            }
        }

        public byte[] bytes => (byte[])m_Bytes.Clone();

        public override string ToString() => text;
    }

    public class Material : Object
    {
        private Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        private Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
        private Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        private Dictionary<string, Vector2> m_TextureOffsets = new Dictionary<string, Vector2>();
        private Dictionary<string, Vector2> m_TextureScales = new Dictionary<string, Vector2>();

        internal override Object CloneAsset()
        {
            var copy = (Material)base.CloneAsset();
            copy.m_Floats = new Dictionary<string, float>(m_Floats);
            copy.m_Colors = new Dictionary<string, Color>(m_Colors);
            copy.m_Vectors = new Dictionary<string, Vector4>(m_Vectors);
            copy.m_Textures = new Dictionary<string, Texture>(m_Textures);
            copy.m_TextureOffsets = new Dictionary<string, Vector2>(m_TextureOffsets);
            copy.m_TextureScales = new Dictionary<string, Vector2>(m_TextureScales);
            return copy;
        }

        public void SetFloat(string name, float value) => m_Floats[name] = value;

        public float GetFloat(string name) => m_Floats.TryGetValue(name, out var value) ? value : 0f;

        public void SetColor(string name, Color value) => m_Colors[name] = value;

        public void SetVector(string name, Vector4 value) => m_Vectors[name] = value;

        public void SetTexture(string name, Texture value) => m_Textures[name] = value;

        public Texture GetTexture(string name) => m_Textures.TryGetValue(name, out var value) ? value : null;

        public void SetTextureOffset(string name, Vector2 value) => m_TextureOffsets[name] = value;

        public void SetTextureScale(string name, Vector2 value) => m_TextureScales[name] = value;
    }

    // Reads an 8-bit RGB or RGBA PNG (not interlaced), as the project's image files are; other images stay blank.
    internal static class PngReader
    {
        internal static Texture2D Read(byte[] png, string name)
        {
            int width = (int)ReadBigEndian(png, 16), height = (int)ReadBigEndian(png, 20), channels = png[25] == 6 ? 4 : 3;
            if (png[24] != 8 || (png[25] != 6 && png[25] != 2) || png[28] != 0)
                return new Texture2D { name = name };
            var data = new MemoryStream();
            for (int at = 8; at < png.Length; at += 12 + (int)ReadBigEndian(png, at))
                if (Encoding.ASCII.GetString(png, at + 4, 4) == "IDAT")
                    data.Write(png, at + 8, (int)ReadBigEndian(png, at));
            data.Position = 0;
            var raw = new MemoryStream();
            using (var z = new ZLibStream(data, CompressionMode.Decompress))
                z.CopyTo(raw);
            byte[] bytes = raw.ToArray();
            int stride = width * channels;
            var rows = new byte[height][];
            var colors = new Color[width * height];
            for (int y = 0; y < height; y++)
            {
                byte filter = bytes[y * (stride + 1)];
                rows[y] = new byte[stride];
                for (int i = 0; i < stride; i++)
                {
                    int left = i >= channels ? rows[y][i - channels] : 0, up = y > 0 ? rows[y - 1][i] : 0, corner = i >= channels && y > 0 ? rows[y - 1][i - channels] : 0;
                    int p = left + up - corner, pa = Math.Abs(p - left), pb = Math.Abs(p - up), pc = Math.Abs(p - corner);
                    int predicted = filter == 1 ? left : filter == 2 ? up : filter == 3 ? (left + up) / 2
                        : filter == 4 ? (pa <= pb && pa <= pc ? left : pb <= pc ? up : corner) : 0;
                    rows[y][i] = (byte)(bytes[y * (stride + 1) + 1 + i] + predicted);
                }
                // The first PNG row is the top; a texture's row 0 is its bottom.
                for (int x = 0; x < width; x++)
                    colors[(height - 1 - y) * width + x] = new Color32(rows[y][x * channels], rows[y][x * channels + 1], rows[y][x * channels + 2], channels == 4 ? rows[y][x * channels + 3] : (byte)255);
            }
            var texture = new Texture2D(width, height) { name = name };
            texture.SetPixels(colors);
            return texture;
        }

        private static uint ReadBigEndian(byte[] b, int at) => (uint)(b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3]);
    }

    internal static class PngWriter
    {
        private static readonly uint[] CrcTable = BuildCrcTable();

        internal static byte[] Encode(int width, int height, Color32[] pixels)
        {
            if (width == 0 || height == 0)
            {
                width = 1;
                height = 1;
                pixels = new Color32[1];
            }
            var raw = new byte[(width * 4 + 1) * height];
            int o = 0;
            for (int y = height - 1; y >= 0; y--)
            {
                raw[o++] = 0;
                for (int x = 0; x < width; x++)
                {
                    var c = pixels[y * width + x];
                    raw[o++] = c.r;
                    raw[o++] = c.g;
                    raw[o++] = c.b;
                    raw[o++] = c.a;
                }
            }
            byte[] compressed;
            using (var ms = new MemoryStream())
            {
                using (var z = new ZLibStream(ms, CompressionLevel.Fastest, true))
                {
                    z.Write(raw, 0, raw.Length);
                }
                compressed = ms.ToArray();
            }
            using (var png = new MemoryStream())
            {
                png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
                var header = new byte[13];
                WriteBigEndian(header, 0, (uint)width);
                WriteBigEndian(header, 4, (uint)height);
                header[8] = 8;
                header[9] = 6;
                WriteChunk(png, "IHDR", header);
                WriteChunk(png, "IDAT", compressed);
                WriteChunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
        }

        private static void WriteChunk(Stream s, string type, byte[] data)
        {
            var len = new byte[4];
            WriteBigEndian(len, 0, (uint)data.Length);
            s.Write(len, 0, 4);
            var typeBytes = Encoding.ASCII.GetBytes(type);
            s.Write(typeBytes, 0, 4);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFFu;
            crc = UpdateCrc(crc, typeBytes);
            crc = UpdateCrc(crc, data);
            var crcBytes = new byte[4];
            WriteBigEndian(crcBytes, 0, crc ^ 0xFFFFFFFFu);
            s.Write(crcBytes, 0, 4);
        }

        private static uint UpdateCrc(uint crc, byte[] data)
        {
            foreach (var b in data)
            {
                crc = CrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            return crc;
        }

        private static uint[] BuildCrcTable()
        {
            var table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                }
                table[n] = c;
            }
            return table;
        }

        private static void WriteBigEndian(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }
    }
}
