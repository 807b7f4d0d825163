// Stand-in for Unity's UnityEngine.Texture2D: keeps its pixels in memory (row 0 at the bottom, as
// Unity does), reads the size of a PNG or JPEG that LoadImage gets, and encodes real PNG and JPEG files.
using System;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, ARGB32 = 5 }

    public class Texture2D : Texture
    {
        internal Color32[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            Resize(width, height);
            this.format = format;
        }

        internal TextureFormat format { get; private set; }

        void Resize(int width, int height)
        {
            if (width < 0 || height < 0) throw new ArgumentException("Texture size must not be negative.");
            w = width; h = height;
            pixels = new Color32[width * height];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= w || y >= h) return;
            pixels[y * w + x] = color;
        }

        /// <summary>Sends the pixels to the GPU in Unity; here they are already where they are read.</summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

        /// <summary>Copies pixels from the active render texture, or the screen, into this texture. The
        /// stand-in draws nothing, so what it reads is the render texture's clear colour.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var from = RenderTexture.active;
            Color32 fill = from != null ? from.clearColor : new Color32(0, 0, 0, 255);
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int tx = destX + x, ty = destY + y;
                    if (tx >= 0 && ty >= 0 && tx < w && ty < h) pixels[ty * w + tx] = fill;
                }
        }

        /// <summary>Takes the size of the PNG or JPEG image in data (its pixels are not decoded, as
        /// nothing reads them back); false if data is neither.</summary>
        public bool LoadImage(byte[] data) { return LoadImage(data, false); }

        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            int width, height;
            if (!ImageCodec.ReadSize(data, out width, out height)) return false;
            Resize(width, height);
            for (int i = 0; i < pixels.Length; i++) pixels[i] = new Color32(255, 255, 255, 255);
            return true;
        }

        public byte[] EncodeToPNG() { return ImageCodec.EncodePng(pixels, w, h); }

        public byte[] EncodeToJPG(int quality) { return ImageCodec.EncodeJpeg(pixels, w, h, quality); }
    }
}
