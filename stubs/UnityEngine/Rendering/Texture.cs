// Stand-in for Unity's textures (Unity engine): pixel holders with PNG encode/decode (zlib via System.IO.Compression).
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, RGB48 = 72 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        Color32[] data;
        /// <summary>The pixels, bottom row first (allocated on first use).</summary>
        internal Color32[] Pixels => data != null && data.Length == width * height ? data : data = new Color32[width * height];
        internal Color32 Sample(float u, float v) =>
            width == 0 || height == 0 ? default : Pixels[Mathf.Clamp((int)(v * height), 0, height - 1) * width + Mathf.Clamp((int)(u * width), 0, width - 1)];
    }

    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { this.width = width; this.height = height; format = textureFormat; }
        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

        public void Apply() { }

        /// <summary>Copies a block of RenderTexture.active (blank when none is active) into this texture at (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var src = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
                    // Destination pixels outside this texture are skipped silently, and source
                    // pixels outside the active texture read as transparent black; Unity reports
                    // an out-of-bounds read as an error instead.
                    if (dx >= width || dy >= height) continue;
                    Pixels[dy * width + dx] = src != null && sx < src.width && sy < src.height ? src.Pixels[sy * src.width + sx] : default;
                }
        }

        public byte[] EncodeToPNG() => Png.Encode(this);
        /// <summary>No JPEG codec here: the bytes are PNG, which LoadImage reads back.</summary>
        public byte[] EncodeToJPG() => Png.Encode(this);
        /// <summary>Reads PNG bytes (8-bit grey, RGB, grey+alpha or RGBA, not interlaced); resizes the texture.</summary>
        public bool LoadImage(byte[] data) => Png.Decode(this, data);
    }

    static class Png
    {
        static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        internal static byte[] Encode(Texture2D t)
        {
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                var row = new byte[1 + t.width * 4];
                for (int y = t.height - 1; y >= 0; y--)
                {
                    for (int x = 0; x < t.width; x++) { var c = t.Pixels[y * t.width + x]; int i = 1 + x * 4; row[i] = c.r; row[i + 1] = c.g; row[i + 2] = c.b; row[i + 3] = c.a; }
                    z.Write(row, 0, row.Length);
                }
            }
            var outp = new MemoryStream();
            outp.Write(Signature);
            var ihdr = new byte[13];
            // This always writes 8-bit RGBA (colour type 6), whatever the texture's format. Unity
            // writes RGB24 textures without alpha and 16-bit formats at 16 bits per channel.
            BE(ihdr, 0, t.width); BE(ihdr, 4, t.height); ihdr[8] = 8; ihdr[9] = 6;
            Chunk(outp, "IHDR", ihdr); Chunk(outp, "IDAT", raw.ToArray()); Chunk(outp, "IEND", Array.Empty<byte>());
            return outp.ToArray();
        }

        internal static bool Decode(Texture2D t, byte[] d)
        {
            if (d == null || d.Length < 33 || !d.AsSpan(0, 8).SequenceEqual(Signature)) return false;
            int w = 0, h = 0, type = 0, pos = 8; var idat = new MemoryStream();
            while (pos + 8 <= d.Length)
            {
                int len = RBE(d, pos); string name = System.Text.Encoding.ASCII.GetString(d, pos + 4, 4);
                if (name == "IHDR") { w = RBE(d, pos + 8); h = RBE(d, pos + 12); type = d[pos + 17]; if (d[pos + 16] != 8 || d[pos + 20] != 0) return false; }
                else if (name == "IDAT") idat.Write(d, pos + 8, len);
                else if (name == "IEND") break;
                pos += 12 + len;
            }
            int bpp = type switch { 0 => 1, 2 => 3, 4 => 2, 6 => 4, _ => 0 };
            if (bpp == 0 || w <= 0 || h <= 0) return false;
            int stride = w * bpp; var img = new byte[h * stride]; var line = new byte[stride + 1];
            idat.Position = 0;
            using (var z = new ZLibStream(idat, CompressionMode.Decompress))
                for (int y = 0; y < h; y++)
                {
                    z.ReadExactly(line, 0, line.Length);
                    for (int i = 0; i < stride; i++)
                    {
                        int a = i >= bpp ? img[y * stride + i - bpp] : 0, b = y > 0 ? img[(y - 1) * stride + i] : 0, c = i >= bpp && y > 0 ? img[(y - 1) * stride + i - bpp] : 0;
                        int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
                        int pred = line[0] switch { 1 => a, 2 => b, 3 => (a + b) / 2, 4 => pa <= pb && pa <= pc ? a : pb <= pc ? b : c, _ => 0 };
                        img[y * stride + i] = (byte)(line[i + 1] + pred);
                    }
                }
            t.width = w; t.height = h;
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int i = y * stride + x * bpp;
                    t.Pixels[(h - 1 - y) * w + x] = bpp < 3
                        ? new Color32(img[i], img[i], img[i], bpp == 2 ? img[i + 1] : (byte)255)
                        : new Color32(img[i], img[i + 1], img[i + 2], bpp == 4 ? img[i + 3] : (byte)255);
                }
            return true;
        }

        static void BE(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
        static int RBE(byte[] b, int at) => b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3];
        static void Chunk(Stream s, string name, byte[] body)
        {
            var head = new byte[8]; BE(head, 0, body.Length); System.Text.Encoding.ASCII.GetBytes(name, 0, 4, head, 4);
            s.Write(head); s.Write(body);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8; i++) crc = Crc(crc, head[i]);
            foreach (var b in body) crc = Crc(crc, b);
            var tail = new byte[4]; BE(tail, 0, (int)~crc); s.Write(tail);
        }
        static uint Crc(uint crc, byte b)
        {
            crc ^= b;
            for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            return crc;
        }
    }
}
