// Stand-in for Unity's UnityEngine.Texture: an image's size and wrap mode; it holds no GPU data.
namespace UnityEngine
{
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

    public class Texture : Object
    {
        internal int w, h;

        public int width { get { return w; } }
        public int height { get { return h; } }
        public TextureWrapMode wrapMode { get; set; }
    }
}
