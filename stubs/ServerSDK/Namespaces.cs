// Stand-in for the game's server SDK (ServerSDK): namespaces that the game's files name in a `using` and take nothing from, so this only makes them exist.
namespace ServerSDK.Ads.Rewarded_Ads { internal static class NamespaceMarker { } }
namespace ServerSDK.Dependencies { internal static class NamespaceMarker { } }
namespace ServerSDK.Facebook { internal static class NamespaceMarker { } }
namespace ServerSDK.Games { internal static class NamespaceMarker { } }
namespace ServerSDK.Messages.Requests { internal static class NamespaceMarker { } }
namespace ServerSDK.Messages.Responses { internal static class NamespaceMarker { } }
namespace ServerSDK.MessagesInternal.Requests { internal static class NamespaceMarker { } }
namespace ServerSDK.MessagesInternal.Responses { internal static class NamespaceMarker { } }
namespace ServerSDK.Networking.Sockets { internal static class NamespaceMarker { } }
namespace ServerSDK.PerformanceChart { internal static class NamespaceMarker { } }
