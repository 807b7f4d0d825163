// Stand-in for the DalveLia kits: APIManager_Ext.cs, TutorialManager.cs and MapAnimation.cs name
// these namespaces in a `using` and take nothing from them, so this only makes them exist.
namespace DalveLia.Kits.EP
{
    internal static class NamespaceMarker { }
}

namespace DalveLia.Modules.GameEvent
{
    internal static class NamespaceMarker { }
}

namespace DalveLia.Modules.GameManager
{
    internal static class NamespaceMarker { }
}

namespace DalveLia.Scripts.Data.Domain
{
    internal static class NamespaceMarker { }
}
