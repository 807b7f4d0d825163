// Stand-in for the CymeRix library: CD_GameManager.cs name its namespaces in a `using` and take nothing
// from them, so this only makes the namespaces exist.
namespace CymeRix
{
    internal static class NamespaceMarker { }
}
