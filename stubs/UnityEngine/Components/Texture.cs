// Stand-in for the Unity engine (UnityEngine.Texture, Texture2D, RenderTexture): textures as plain pixel arrays.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2
    }

    public class Texture : Object
    {
        protected int _width;
        protected int _height;
        protected Color[] _pixels;

        public virtual int width { get => _width; set => _width = value; }
        public virtual int height { get => _height; set => _height = value; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

        protected void allocate(int w, int h)
        {
            _width = Math.Max(0, w);
            _height = Math.Max(0, h);
            _pixels = new Color[_width * _height];
        }

        internal Color pixelAt(int x, int y)
        {
            if (_width == 0 || _height == 0)
            {
                return new Color(0f, 0f, 0f, 0f);
            }
            x = Math.Clamp(x, 0, _width - 1);
            y = Math.Clamp(y, 0, _height - 1);
            return _pixels[y * _width + x];
        }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// The mipChain argument is ignored: this stub keeps a single level of pixels, whereas
        /// Unity allocates a mipmap chain when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat;
            allocate(width, height);
        }

        public TextureFormat format { get; private set; }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < _width && y < _height)
            {
                _pixels[y * _width + x] = color;
            }
        }

        public void ReadPixels(Rect source, int destX, int destY)
        {
            // Source pixels outside the render texture are clamped to its nearest edge pixel here,
            // whereas Unity reports an error for an out-of-bounds read.
            RenderTexture from = RenderTexture.active;
            int sx = (int)source.x;
            int sy = (int)source.y;
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    // With no active RenderTexture every pixel read is opaque black, whereas Unity
                    // reads from the screen's back buffer in that case.
                    Color c = from != null ? from.pixelAt(sx + x, sy + y) : new Color(0f, 0f, 0f, 1f);
                    SetPixel(destX + x, destY + y, c);
                }
            }
        }

        public byte[] EncodeToPNG()
        {
            bool alpha = format != TextureFormat.RGB24;
            int channels = alpha ? 4 : 3;
            byte[] raw = new byte[_height * (_width * channels + 1)];
            int i = 0;
            for (int y = _height - 1; y >= 0; y--)
            {
                raw[i++] = 0;
                for (int x = 0; x < _width; x++)
                {
                    Color c = _pixels[y * _width + x];
                    raw[i++] = toByte(c.r);
                    raw[i++] = toByte(c.g);
                    raw[i++] = toByte(c.b);
                    if (alpha)
                    {
                        raw[i++] = toByte(c.a);
                    }
                }
            }

            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            writeBigEndian(header, 0, (uint)_width);
            writeBigEndian(header, 4, (uint)_height);
            header[8] = 8;
            header[9] = (byte)(alpha ? 6 : 2);
            writeChunk(png, "IHDR", header);
            MemoryStream packed = new MemoryStream();
            using (ZLibStream z = new ZLibStream(packed, CompressionLevel.Optimal, true))
            {
                z.Write(raw, 0, raw.Length);
            }
            writeChunk(png, "IDAT", packed.ToArray());
            writeChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static byte toByte(float v)
        {
            return (byte)Math.Round(Math.Clamp(v, 0f, 1f) * 255f);
        }

        private static void writeBigEndian(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static void writeChunk(Stream stream, string type, byte[] data)
        {
            byte[] head = new byte[8];
            writeBigEndian(head, 0, (uint)data.Length);
            for (int i = 0; i < 4; i++)
            {
                head[4 + i] = (byte)type[i];
            }
            stream.Write(head, 0, 8);
            stream.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            crc = crc32(crc, head, 4, 4);
            crc = crc32(crc, data, 0, data.Length);
            byte[] tail = new byte[4];
            writeBigEndian(tail, 0, crc ^ 0xFFFFFFFF);
            stream.Write(tail, 0, 4);
        }

        private static uint crc32(uint crc, byte[] data, int offset, int count)
        {
            for (int i = offset; i < offset + count; i++)
            {
                crc ^= data[i];
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            return crc;
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth)
        {
            this.depth = depth;
            allocate(width, height);
        }

        public int depth { get; set; }
    }
}
