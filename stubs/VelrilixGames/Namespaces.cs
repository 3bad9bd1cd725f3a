// Stand-in for the maker's VelrilixGames library (not available here): CollectionEvent.cs imports these namespaces
// but uses nothing from them, so each holds only an empty marker that makes the namespace exist.
namespace VelrilixGames.Config.Released { internal static class NamespaceMarker { } }
namespace VelrilixGames.Model.Notifications { internal static class NamespaceMarker { } }
namespace VelrilixGames.UI { internal static class NamespaceMarker { } }
namespace VelrilixGames.Util.ProspectorExtensions { internal static class NamespaceMarker { } }
namespace VelrilixGames.View.Achievements { internal static class NamespaceMarker { } }
namespace VelrilixGames.View.News { internal static class NamespaceMarker { } }
namespace VelrilixGames.View.Nodes { internal static class NamespaceMarker { } }
