// Stand-in for the Vallara library: EC_GameManager.cs name its namespaces in a `using` and take nothing
// from them, so this only makes the namespaces exist.
namespace Vallara.Framework.Core
{
    internal static class NamespaceMarker { }
}

namespace VallaraBCN
{
    internal static class NamespaceMarker { }
}

namespace VallaraBCN.SuperClass
{
    internal static class NamespaceMarker { }
}
