// Stands in for Unity's texture types (Texture, Texture2D, RenderTexture) and the ImageConversion module.
// Nothing is drawn here, so pixels are blank; sizes are real (LoadImage reads them from PNG and JPEG bytes).
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Textures carry only a size and a format. ImageSize walks PNG IHDR or JPEG marker segments to
    /// find the size LoadImage sets. EncodeToPNG builds zlib-compressed all-zero rows, each
    /// starting with filter byte 0, and writes chunks with CRC-32 trailers.
    /// </summary>
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public sealed class Texture2D : Texture
    {
        public TextureFormat format { get; internal set; }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { this.width = width; this.height = height; format = textureFormat; }

        static Texture2D white;
        public static Texture2D whiteTexture => white ?? (white = new Texture2D(4, 4) { name = "UnityWhite" });

        // Copies from RenderTexture.active; nothing is rendered, so the pixels stay blank.
        public void ReadPixels(Rect source, int destX, int destY) { }
        /// <summary>
        /// Does nothing here; in Unity, Apply uploads the texture's changed pixels to the GPU.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
    }

    public static class ImageConversion
    {
        // Unity replaces the texture's size with the image's; on bad data it returns false and leaves an 8x8 texture.
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable = false)
        {
            (int w, int h, bool jpeg)? size = ImageSize(data);
            tex.width = size?.w ?? 8;
            tex.height = size?.h ?? 8;
            tex.format = size?.jpeg == true ? TextureFormat.RGB24 : TextureFormat.RGBA32;
            return size != null;
        }

        // Width and height from a PNG IHDR chunk or a JPEG SOF0/SOF1/SOF2 marker; null for anything else.
        internal static (int w, int h, bool jpeg)? ImageSize(byte[] d)
        {
            if (d == null) return null;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G' && Encoding.ASCII.GetString(d, 12, 4) == "IHDR")
            {
                int w = BE32(d, 16), h = BE32(d, 20);
                return w > 0 && h > 0 ? (w, h, false) : null;
            }
            if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return null;
            int i = 2;
            while (i + 3 < d.Length)
            {
                if (d[i] != 0xFF) return null;
                byte m = d[i + 1];
                if (m == 0xFF) { i++; continue; }
                if (m == 0x01 || (m >= 0xD0 && m <= 0xD8)) { i += 2; continue; }
                if (m == 0xD9 || m == 0xDA) return null;
                if ((m == 0xC0 || m == 0xC1 || m == 0xC2) && i + 8 < d.Length)
                {
                    int h = d[i + 5] << 8 | d[i + 6], w = d[i + 7] << 8 | d[i + 8];
                    return w > 0 && h > 0 ? (w, h, true) : null;
                }
                i += 2 + (d[i + 2] << 8 | d[i + 3]);
            }
            return null;
        }
        static int BE32(byte[] d, int o) => d[o] << 24 | d[o + 1] << 16 | d[o + 2] << 8 | d[o + 3];

        // A PNG of the texture's size (RGB for RGB24, else RGBA) holding its blank pixels.
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            int bpp = tex.format == TextureFormat.RGB24 ? 3 : 4;
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                byte[] row = new byte[1 + tex.width * bpp];
                for (int y = 0; y < tex.height; y++) z.Write(row, 0, row.Length);
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            byte[] ihdr = new byte[13];
            PutBE32(ihdr, 0, tex.width); PutBE32(ihdr, 4, tex.height);
            ihdr[8] = 8; ihdr[9] = (byte)(bpp == 3 ? 2 : 6);
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static void PutBE32(byte[] d, int o, int v) { d[o] = (byte)(v >> 24); d[o + 1] = (byte)(v >> 16); d[o + 2] = (byte)(v >> 8); d[o + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] b = new byte[12 + data.Length];
            PutBE32(b, 0, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, b, 4);
            data.CopyTo(b, 8);
            uint c = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                c ^= b[i];
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            }
            PutBE32(b, 8 + data.Length, (int)~c);
            s.Write(b, 0, b.Length);
        }
    }
}
