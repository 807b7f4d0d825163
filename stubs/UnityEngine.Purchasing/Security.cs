// Stand-in for Unity IAP's receipt validation (UnityEngine.Purchasing.Security): the game's files name the namespace in a `using` and take nothing from it, so this only makes it exist.
namespace UnityEngine.Purchasing.Security
{
    internal static class NamespaceMarker { }
}
