// Stand-in for the $P point-cloud gesture recogniser (PDollarGestureRecognizer): PEN_GameManager.cs
// names its namespace in a `using` and calls nothing from it, so this only makes the namespace exist.
namespace PDollarGestureRecognizer
{
    internal static class NamespaceMarker { }
}
