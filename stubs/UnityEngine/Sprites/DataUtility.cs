// Stand-in for Unity's UnityEngine.Sprites namespace (DataUtility): BR_GameManager.cs names it in a
// `using` and calls nothing from it, so this only makes the namespace exist.
namespace UnityEngine.Sprites
{
    internal static class DataUtility { }
}
