// Stand-in for Unity's UnityEngine.Gizmos: the editor's scene-view drawing, which the player never shows.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
