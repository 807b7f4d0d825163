// Stand-in for an `Extensions` library: APIManager_Ext.cs names its namespace in a `using` and takes
// nothing from it, so this only makes the namespace exist.
namespace Extensions
{
    internal static class NamespaceMarker { }
}
