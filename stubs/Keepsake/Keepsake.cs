// Stand-in for the Keepsake library: the INV_ files name its namespaces in a `using` and take nothing
// from them, so this only makes the namespaces exist.
namespace Keepsake.Common
{
    internal static class NamespaceMarker { }
}
