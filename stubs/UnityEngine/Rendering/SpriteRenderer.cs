// Stand-in for Unity's UnityEngine.SpriteRenderer: holds its sprite and colour; its bounds
// are the sprite's, placed by the transform. It draws nothing.
namespace UnityEngine
{
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        internal override string DefaultMaterialName { get { return "Sprites-Default"; } }

        internal override Bounds LocalBounds()
        {
            return sprite != null ? sprite.bounds : new Bounds(Vector3.zero, Vector3.zero);
        }
    }
}
