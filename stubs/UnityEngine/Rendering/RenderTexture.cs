// Stand-in for Unity's UnityEngine.RenderTexture: a texture that a camera renders into; the
// stand-in draws nothing into it, so it holds only its size and the colour it was cleared to.
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        internal Color32 clearColor = new Color32(0, 0, 0, 255);

        RenderTexture(int width, int height) { w = width; h = height; }

        public static RenderTexture active { get; set; }

        public static RenderTexture GetTemporary(int width, int height) { return new RenderTexture(width, height) { name = "TempBuffer" }; }

        /// <summary>Gives the texture back to Unity's pool; the stand-in keeps no pool.</summary>
        public static void ReleaseTemporary(RenderTexture temp) { }
    }
}
