// Stand-in for the Satsuma graph library: the game's files name its namespace in a `using` and take
// nothing from it, so this only makes the namespace exist.
namespace Satsuma
{
    internal static class NamespaceMarker { }
}
