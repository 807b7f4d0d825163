// Stand-in for the FenviVex library: Machine.cs names its namespace in a `using` and takes nothing
// from it, so this only makes the namespace exist.
namespace FenviVex
{
    internal static class NamespaceMarker { }
}
