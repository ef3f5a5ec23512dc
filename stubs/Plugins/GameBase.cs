// Stands in for the GameBase plug-in namespace, which the scripts only import.
namespace GameBase { internal static class NamespaceMarker { } }
