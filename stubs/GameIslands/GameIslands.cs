// Stand-in for the GameIslands library: EC_GameManager.cs name its namespaces in a `using` and take nothing
// from them, so this only makes the namespaces exist.
namespace GameIslands
{
    internal static class NamespaceMarker { }
}
