// Stand-in for the GamePack library: CS_GameManager.cs, CS_Stuff.cs and the EC_ files name its namespaces in a `using` and take nothing
// from them, so this only makes the namespaces exist.
namespace GamePack
{
    internal static class NamespaceMarker { }
}

namespace GamePackAsTools
{
    internal static class NamespaceMarker { }
}

namespace GamePackForCasual
{
    internal static class NamespaceMarker { }
}
