// Stands in for EasyMobile, which the scripts only import.
namespace EasyMobile { internal static class NamespaceMarker { } }
