// Stand-in for Unity Standard Assets' CrossPlatformInput helper: the game's files (RUN_Rune.cs, BRN_Boat.cs)
// name its namespace in a `using` and call nothing from it, so this only makes the namespace exist.
namespace UnityStandardAssets.CrossPlatformInput
{
    internal static class NamespaceMarker { }
}
