// Stands in for HOTween (Holoville.HOTween), which the scripts only import; GoKit does the tweening.
namespace Holoville.HOTween { internal static class NamespaceMarker { } }
