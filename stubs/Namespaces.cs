// Stand-in for the BestHTTP, Stores and Security namespaces: only named in `using` lines. A namespace reaches another
// assembly only through a type in it, so each holds one unused marker type.
namespace BestHTTP { internal static class NamespaceMarker { } }
namespace Stores { internal static class NamespaceMarker { } }
namespace Security { internal static class NamespaceMarker { } }
