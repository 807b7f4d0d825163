// Not Unity's: the image files behind Texture2D — the size in a PNG or JPEG header, and PNG
// (RGBA, 8 bits) and baseline JPEG (4:4:4) encoders. Unity's textures keep row 0 at the bottom;
// image files start at the top.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    /// <summary>
    /// Reads an image's width and height from a PNG header or a JPEG start-of-frame segment, and
    /// encodes Texture2D-style pixel arrays (row 0 at the bottom) into PNG or baseline JPEG bytes.
    /// EncodePng walks the rows from the top down, so the file starts at the top, and deflates each
    /// row with no filter before wrapping the IHDR, IDAT and IEND chunks, each with a CRC-32 that
    /// Crc32 computes from a table it builds on first use. EncodeJpeg first scales its quantization
    /// tables by quality and writes the headers. It then turns each 8×8 block, padded at the right
    /// and top edges with repeated edge pixels, into Y, Cb and Cr values. Block takes their DCT,
    /// quantizes them and writes them through BitWriter. Each block's DC value is coded as a
    /// difference from the same component's previous block, so the blocks must be written in order.
    /// </summary>
    static class ImageCodec
    {
        internal static bool ReadSize(byte[] data, out int width, out int height)
        {
            width = height = 0;
            if (data == null) return false;
            // PNG: signature, then the IHDR chunk with width and height.
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                width = BigEndian(data, 16); height = BigEndian(data, 20);
                return width > 0 && height > 0;
            }
            // JPEG: walk the segments up to a start-of-frame.
            if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < data.Length)
                {
                    if (data[i] != 0xFF) return false;
                    byte marker = data[i + 1];
                    if (marker == 0xFF) { i++; continue; }
                    int length = (data[i + 2] << 8) | data[i + 3];
                    bool sof = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                    if (sof)
                    {
                        height = (data[i + 5] << 8) | data[i + 6];
                        width = (data[i + 7] << 8) | data[i + 8];
                        return width > 0 && height > 0;
                    }
                    i += 2 + length;
                }
            }
            return false;
        }

        static int BigEndian(byte[] d, int i) { return (d[i] << 24) | (d[i + 1] << 16) | (d[i + 2] << 8) | d[i + 3]; }

        // ---- PNG ----

        internal static byte[] EncodePng(Color32[] pixels, int width, int height)
        {
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                var row = new byte[1 + width * 4];
                for (int y = height - 1; y >= 0; y--)
                {
                    row[0] = 0; // filter: none
                    for (int x = 0; x < width; x++)
                    {
                        var p = pixels[y * width + x];
                        row[1 + x * 4] = p.r; row[2 + x * 4] = p.g; row[3 + x * 4] = p.b; row[4 + x * 4] = p.a;
                    }
                    z.Write(row, 0, row.Length);
                }
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            var ihdr = new byte[13];
            PutBigEndian(ihdr, 0, width); PutBigEndian(ihdr, 4, height);
            ihdr[8] = 8; ihdr[9] = 6; // 8 bits, RGBA
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void PutBigEndian(byte[] d, int i, int v) { d[i] = (byte)(v >> 24); d[i + 1] = (byte)(v >> 16); d[i + 2] = (byte)(v >> 8); d[i + 3] = (byte)v; }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            PutBigEndian(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = Crc32(head, 4, 4, 0xFFFFFFFFu);
            crc = Crc32(data, 0, data.Length, crc) ^ 0xFFFFFFFFu;
            var tail = new byte[4];
            PutBigEndian(tail, 0, (int)crc);
            s.Write(tail, 0, 4);
        }

        static uint[] crcTable;

        internal static uint Crc32(byte[] data, int offset, int count, uint crc)
        {
            if (crcTable == null)
            {
                var t = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    t[n] = c;
                }
                crcTable = t;
            }
            for (int i = offset; i < offset + count; i++) crc = crcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            return crc;
        }

        // ---- JPEG (baseline, Huffman tables of the standard's Annex K) ----

        static readonly int[] ZigZag =
        {
            0, 1, 8, 16, 9, 2, 3, 10, 17, 24, 32, 25, 18, 11, 4, 5, 12, 19, 26, 33, 40, 48, 41, 34, 27, 20, 13, 6, 7, 14, 21,
            28, 35, 42, 49, 56, 57, 50, 43, 36, 29, 22, 15, 23, 30, 37, 44, 51, 58, 59, 52, 45, 38, 31, 39, 46, 53, 60, 61,
            54, 47, 55, 62, 63,
        };

        static readonly int[] LumaQuant =
        {
            16, 11, 10, 16, 24, 40, 51, 61, 12, 12, 14, 19, 26, 58, 60, 55, 14, 13, 16, 24, 40, 57, 69, 56, 14, 17, 22, 29, 51, 87, 80, 62,
            18, 22, 37, 56, 68, 109, 103, 77, 24, 35, 55, 64, 81, 104, 113, 92, 49, 64, 78, 87, 103, 121, 120, 101, 72, 92, 95, 98, 112, 100, 103, 99,
        };

        static readonly int[] ChromaQuant =
        {
            17, 18, 24, 47, 99, 99, 99, 99, 18, 21, 26, 66, 99, 99, 99, 99, 24, 26, 56, 99, 99, 99, 99, 99, 47, 66, 99, 99, 99, 99, 99, 99,
            99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99,
        };

        static readonly byte[] DcLumaBits = { 0, 1, 5, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0, 0, 0 };
        static readonly byte[] DcLumaVals = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };
        static readonly byte[] DcChromaBits = { 0, 3, 1, 1, 1, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0 };
        static readonly byte[] DcChromaVals = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };
        static readonly byte[] AcLumaBits = { 0, 2, 1, 3, 3, 2, 4, 3, 5, 5, 4, 4, 0, 0, 1, 0x7d };
        static readonly byte[] AcLumaVals =
        {
            0x01, 0x02, 0x03, 0x00, 0x04, 0x11, 0x05, 0x12, 0x21, 0x31, 0x41, 0x06, 0x13, 0x51, 0x61, 0x07, 0x22, 0x71, 0x14, 0x32, 0x81, 0x91, 0xa1, 0x08,
            0x23, 0x42, 0xb1, 0xc1, 0x15, 0x52, 0xd1, 0xf0, 0x24, 0x33, 0x62, 0x72, 0x82, 0x09, 0x0a, 0x16, 0x17, 0x18, 0x19, 0x1a, 0x25, 0x26, 0x27, 0x28,
            0x29, 0x2a, 0x34, 0x35, 0x36, 0x37, 0x38, 0x39, 0x3a, 0x43, 0x44, 0x45, 0x46, 0x47, 0x48, 0x49, 0x4a, 0x53, 0x54, 0x55, 0x56, 0x57, 0x58, 0x59,
            0x5a, 0x63, 0x64, 0x65, 0x66, 0x67, 0x68, 0x69, 0x6a, 0x73, 0x74, 0x75, 0x76, 0x77, 0x78, 0x79, 0x7a, 0x83, 0x84, 0x85, 0x86, 0x87, 0x88, 0x89,
            0x8a, 0x92, 0x93, 0x94, 0x95, 0x96, 0x97, 0x98, 0x99, 0x9a, 0xa2, 0xa3, 0xa4, 0xa5, 0xa6, 0xa7, 0xa8, 0xa9, 0xaa, 0xb2, 0xb3, 0xb4, 0xb5, 0xb6,
            0xb7, 0xb8, 0xb9, 0xba, 0xc2, 0xc3, 0xc4, 0xc5, 0xc6, 0xc7, 0xc8, 0xc9, 0xca, 0xd2, 0xd3, 0xd4, 0xd5, 0xd6, 0xd7, 0xd8, 0xd9, 0xda, 0xe1, 0xe2,
            0xe3, 0xe4, 0xe5, 0xe6, 0xe7, 0xe8, 0xe9, 0xea, 0xf1, 0xf2, 0xf3, 0xf4, 0xf5, 0xf6, 0xf7, 0xf8, 0xf9, 0xfa,
        };
        static readonly byte[] AcChromaBits = { 0, 2, 1, 2, 4, 4, 3, 4, 7, 5, 4, 4, 0, 1, 2, 0x77 };
        static readonly byte[] AcChromaVals =
        {
            0x00, 0x01, 0x02, 0x03, 0x11, 0x04, 0x05, 0x21, 0x31, 0x06, 0x12, 0x41, 0x51, 0x07, 0x61, 0x71, 0x13, 0x22, 0x32, 0x81, 0x08, 0x14, 0x42, 0x91,
            0xa1, 0xb1, 0xc1, 0x09, 0x23, 0x33, 0x52, 0xf0, 0x15, 0x62, 0x72, 0xd1, 0x0a, 0x16, 0x24, 0x34, 0xe1, 0x25, 0xf1, 0x17, 0x18, 0x19, 0x1a, 0x26,
            0x27, 0x28, 0x29, 0x2a, 0x35, 0x36, 0x37, 0x38, 0x39, 0x3a, 0x43, 0x44, 0x45, 0x46, 0x47, 0x48, 0x49, 0x4a, 0x53, 0x54, 0x55, 0x56, 0x57, 0x58,
            0x59, 0x5a, 0x63, 0x64, 0x65, 0x66, 0x67, 0x68, 0x69, 0x6a, 0x73, 0x74, 0x75, 0x76, 0x77, 0x78, 0x79, 0x7a, 0x82, 0x83, 0x84, 0x85, 0x86, 0x87,
            0x88, 0x89, 0x8a, 0x92, 0x93, 0x94, 0x95, 0x96, 0x97, 0x98, 0x99, 0x9a, 0xa2, 0xa3, 0xa4, 0xa5, 0xa6, 0xa7, 0xa8, 0xa9, 0xaa, 0xb2, 0xb3, 0xb4,
            0xb5, 0xb6, 0xb7, 0xb8, 0xb9, 0xba, 0xc2, 0xc3, 0xc4, 0xc5, 0xc6, 0xc7, 0xc8, 0xc9, 0xca, 0xd2, 0xd3, 0xd4, 0xd5, 0xd6, 0xd7, 0xd8, 0xd9, 0xda,
            0xe2, 0xe3, 0xe4, 0xe5, 0xe6, 0xe7, 0xe8, 0xe9, 0xea, 0xf2, 0xf3, 0xf4, 0xf5, 0xf6, 0xf7, 0xf8, 0xf9, 0xfa,
        };

        sealed class HuffmanTable
        {
            public readonly int[] codes = new int[256], lengths = new int[256];

            public HuffmanTable(byte[] bits, byte[] vals)
            {
                int code = 0, k = 0;
                for (int len = 1; len <= 16; len++)
                {
                    for (int i = 0; i < bits[len - 1]; i++) { codes[vals[k]] = code; lengths[vals[k]] = len; k++; code++; }
                    code <<= 1;
                }
            }
        }

        sealed class BitWriter
        {
            public readonly MemoryStream stream = new MemoryStream();
            int buffer, count;

            public void Write(int bits, int length)
            {
                for (int i = length - 1; i >= 0; i--)
                {
                    buffer = (buffer << 1) | ((bits >> i) & 1);
                    if (++count == 8) Flush();
                }
            }

            void Flush()
            {
                stream.WriteByte((byte)buffer);
                if (buffer == 0xFF) stream.WriteByte(0);
                buffer = 0; count = 0;
            }

            public void Pad() { while (count != 0) Write(1, 1); }
        }

        static int[] ScaledTable(int[] table, int quality)
        {
            quality = Math.Max(1, Math.Min(100, quality));
            int scale = quality < 50 ? 5000 / quality : 200 - quality * 2;
            var result = new int[64];
            for (int i = 0; i < 64; i++) result[i] = Math.Max(1, Math.Min(255, (table[i] * scale + 50) / 100));
            return result;
        }

        static void Marker(Stream s, int marker, byte[] body)
        {
            s.WriteByte(0xFF); s.WriteByte((byte)marker);
            int length = body.Length + 2;
            s.WriteByte((byte)(length >> 8)); s.WriteByte((byte)length);
            s.Write(body, 0, body.Length);
        }

        static byte[] Concat(params byte[][] parts)
        {
            var m = new MemoryStream();
            foreach (var p in parts) m.Write(p, 0, p.Length);
            return m.ToArray();
        }

        internal static byte[] EncodeJpeg(Color32[] pixels, int width, int height, int quality)
        {
            var lq = ScaledTable(LumaQuant, quality);
            var cq = ScaledTable(ChromaQuant, quality);
            var s = new MemoryStream();
            s.WriteByte(0xFF); s.WriteByte(0xD8);
            Marker(s, 0xE0, new byte[] { (byte)'J', (byte)'F', (byte)'I', (byte)'F', 0, 1, 1, 0, 0, 1, 0, 1, 0, 0 });
            var dqt = new byte[130];
            dqt[0] = 0; dqt[65] = 1;
            for (int i = 0; i < 64; i++) { dqt[1 + i] = (byte)lq[ZigZag[i]]; dqt[66 + i] = (byte)cq[ZigZag[i]]; }
            Marker(s, 0xDB, dqt);
            Marker(s, 0xC0, new byte[] { 8, (byte)(height >> 8), (byte)height, (byte)(width >> 8), (byte)width, 3, 1, 0x11, 0, 2, 0x11, 1, 3, 0x11, 1 });
            Marker(s, 0xC4, Concat(new byte[] { 0x00 }, DcLumaBits, DcLumaVals, new byte[] { 0x10 }, AcLumaBits, AcLumaVals,
                new byte[] { 0x01 }, DcChromaBits, DcChromaVals, new byte[] { 0x11 }, AcChromaBits, AcChromaVals));
            Marker(s, 0xDA, new byte[] { 3, 1, 0x00, 2, 0x11, 3, 0x11, 0, 63, 0 });

            var dcL = new HuffmanTable(DcLumaBits, DcLumaVals); var acL = new HuffmanTable(AcLumaBits, AcLumaVals);
            var dcC = new HuffmanTable(DcChromaBits, DcChromaVals); var acC = new HuffmanTable(AcChromaBits, AcChromaVals);
            var bits = new BitWriter();
            var cos = new double[64];
            for (int x = 0; x < 8; x++) for (int u = 0; u < 8; u++) cos[x * 8 + u] = Math.Cos((2 * x + 1) * u * Math.PI / 16);
            int prevY = 0, prevCb = 0, prevCr = 0;
            var Y = new double[64]; var Cb = new double[64]; var Cr = new double[64];
            for (int by = 0; by < height; by += 8)
                for (int bx = 0; bx < width; bx += 8)
                {
                    for (int j = 0; j < 8; j++)
                        for (int i = 0; i < 8; i++)
                        {
                            int x = Math.Min(bx + i, width - 1), fileY = Math.Min(by + j, height - 1);
                            var p = pixels[(height - 1 - fileY) * width + x];
                            double r = p.r, g = p.g, b = p.b;
                            Y[j * 8 + i] = 0.299 * r + 0.587 * g + 0.114 * b - 128;
                            Cb[j * 8 + i] = -0.168736 * r - 0.331264 * g + 0.5 * b;
                            Cr[j * 8 + i] = 0.5 * r - 0.418688 * g - 0.081312 * b;
                        }
                    prevY = Block(bits, Y, lq, prevY, dcL, acL, cos);
                    prevCb = Block(bits, Cb, cq, prevCb, dcC, acC, cos);
                    prevCr = Block(bits, Cr, cq, prevCr, dcC, acC, cos);
                }
            bits.Pad();
            bits.stream.WriteTo(s);
            s.WriteByte(0xFF); s.WriteByte(0xD9);
            return s.ToArray();
        }

        static int Category(int v) { v = Math.Abs(v); int n = 0; while (v > 0) { n++; v >>= 1; } return n; }

        static void WriteValue(BitWriter bits, int v, int category)
        {
            if (category == 0) return;
            bits.Write(v < 0 ? v + (1 << category) - 1 : v, category);
        }

        static int Block(BitWriter bits, double[] data, int[] quant, int prevDc, HuffmanTable dc, HuffmanTable ac, double[] cos)
        {
            // The 2-D DCT, done by rows and then by columns.
            var rows = new double[64];
            for (int y = 0; y < 8; y++)
                for (int u = 0; u < 8; u++)
                {
                    double sum = 0;
                    for (int x = 0; x < 8; x++) sum += data[y * 8 + x] * cos[x * 8 + u];
                    rows[y * 8 + u] = sum;
                }
            var q = new int[64];
            for (int v = 0; v < 8; v++)
                for (int u = 0; u < 8; u++)
                {
                    double sum = 0;
                    for (int y = 0; y < 8; y++) sum += rows[y * 8 + u] * cos[y * 8 + v];
                    double cu = u == 0 ? Math.Sqrt(0.5) : 1, cv = v == 0 ? Math.Sqrt(0.5) : 1;
                    q[v * 8 + u] = (int)Math.Round(0.25 * cu * cv * sum / quant[v * 8 + u]);
                }
            int diff = q[0] - prevDc, cat = Category(diff);
            bits.Write(dc.codes[cat], dc.lengths[cat]);
            WriteValue(bits, diff, cat);
            int run = 0;
            for (int k = 1; k < 64; k++)
            {
                int value = q[ZigZag[k]];
                if (value == 0) { run++; continue; }
                while (run > 15) { bits.Write(ac.codes[0xF0], ac.lengths[0xF0]); run -= 16; }
                cat = Category(value);
                int symbol = (run << 4) | cat;
                bits.Write(ac.codes[symbol], ac.lengths[symbol]);
                WriteValue(bits, value, cat);
                run = 0;
            }
            if (run > 0) bits.Write(ac.codes[0x00], ac.lengths[0x00]);
            return q[0];
        }
    }
}
