// Stand-in for three namespaces of the maker's VelrilixServices library (not available here):
// ConsoleCommands.cs imports VelrilixServices.EventLogger, .AutoLogout and .Attribution but uses nothing from them,
// so each holds only an empty marker that makes the namespace exist.
namespace VelrilixServices.EventLogger { internal static class NamespaceMarker { } }
namespace VelrilixServices.AutoLogout { internal static class NamespaceMarker { } }
namespace VelrilixServices.Attribution { internal static class NamespaceMarker { } }
