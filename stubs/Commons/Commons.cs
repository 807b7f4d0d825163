// Stand-in for the Commons library: DownloadIndicator.cs names Commons.Active in a `using` and
// takes nothing from it, so this only makes the namespace exist.
namespace Commons.Active
{
    internal static class NamespaceMarker { }
}
