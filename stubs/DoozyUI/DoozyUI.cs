// Stand-in for the DoozyUI asset: Managers/AssetBundlesManager.cs names its namespaces DoozyUI and UI
// in a `using` and takes nothing from them, so this only makes the namespaces exist.
namespace DoozyUI
{
    internal static class NamespaceMarker { }
}

namespace UI
{
    internal static class NamespaceMarker { }
}
