// Stand-in for the Unity engine's textures (Texture, Texture2D, RenderTexture): pixels kept in memory, EncodeToPNG writes a real PNG, written from the game's calls.
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24
    }

    public class RenderTexture : Object
    {
        public static RenderTexture active;

        static RenderTexture()
        {
            Engine.Resetting += () => active = null;
        }

        /// <summary>
        /// The size and depth are ignored and no pixels are held; Unity allocates a texture of that
        /// size.
        /// </summary>
        public RenderTexture(int width, int height, int depth) { }

        public void DiscardContents() { }
    }

    public class Texture2D : Object
    {
        private Color[] pixels;

        public int width { get; private set; }
        public int height { get; private set; }
        public TextureFormat format { get; private set; }

        /// <summary>
        /// Unity's two-argument constructor makes an RGBA32 texture; this one makes RGB24.
        /// </summary>
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGB24, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat;
            SetSize(width, height);
        }

        internal void SetSize(int w, int h)
        {
            width = w;
            height = h;
            pixels = new Color[w * h];
        }

        public Color[] GetPixels(int miplevel = 0) { return (Color[])pixels.Clone(); }
        public void SetPixels(Color[] colors, int miplevel = 0) { Array.Copy(colors, pixels, pixels.Length); }
        public void Apply() { }

        public Color GetPixelBilinear(float u, float v)
        {
            if (pixels.Length == 0) return new Color(0, 0, 0, 0);
            float fx = u * width - 0.5f, fy = v * height - 0.5f;
            int x = (int)Math.Floor(fx), y = (int)Math.Floor(fy);
            float tx = fx - x, ty = fy - y;
            return Color.Lerp(Color.Lerp(Pixel(x, y), Pixel(x + 1, y), tx), Color.Lerp(Pixel(x, y + 1), Pixel(x + 1, y + 1), tx), ty);
        }

        // Nothing is rendered here: the frame read is blank, so the area becomes opaque black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = destY; y < Math.Min(height, destY + (int)source.height); y++)
            {
                for (int x = destX; x < Math.Min(width, destX + (int)source.width); x++)
                {
                    pixels[y * width + x] = new Color(0, 0, 0, 1);
                }
            }
        }

        // RGB, 8 bits a channel: the only format the game makes.
        public byte[] EncodeToPNG()
        {
            MemoryStream raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    Color c = pixels[y * width + x];
                    raw.WriteByte(ToByte(c.r));
                    raw.WriteByte(ToByte(c.g));
                    raw.WriteByte(ToByte(c.b));
                }
            }
            MemoryStream packed = new MemoryStream();
            using (ZLibStream z = new ZLibStream(packed, CompressionLevel.Optimal, true))
            {
                raw.WriteTo(z);
            }
            byte[] header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, width);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
            header[8] = 8;
            header[9] = 2;
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", packed.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private Color Pixel(int x, int y)
        {
            // Coordinates outside the texture are clamped to the edge; Unity's GetPixelBilinear
            // follows the texture's wrap mode, which is Repeat by default.
            return pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];
        }

        private static byte ToByte(float f) { return (byte)Math.Clamp((int)Math.Round(f * 255f), 0, 255); }

        private static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] chunk = new byte[data.Length + 12];
            BinaryPrimitives.WriteInt32BigEndian(chunk, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
            data.CopyTo(chunk, 8);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < chunk.Length - 4; i++)
            {
                crc ^= chunk[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            BinaryPrimitives.WriteUInt32BigEndian(chunk.AsSpan(chunk.Length - 4), ~crc);
            s.Write(chunk);
        }
    }
}
