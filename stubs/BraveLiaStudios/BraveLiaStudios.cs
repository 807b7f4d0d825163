// Stand-in for the BraveLiaStudios library: BRN_Boat.cs name its namespaces in a `using` and take nothing
// from them, so this only makes the namespaces exist.
namespace BraveLiaStudios.TouchSystem
{
    internal static class NamespaceMarker { }
}
