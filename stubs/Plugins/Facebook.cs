// Stands in for the Facebook SDK (Facebook.Unity), which the scripts only import.
namespace Facebook.Unity { internal static class NamespaceMarker { } }
