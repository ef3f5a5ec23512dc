// Stands in for the b03 store plug-ins (base, Google, debug), which the scripts only import.
namespace com.b03.stores.base_ { internal static class NamespaceMarker { } }
namespace com.b03.stores.google { internal static class NamespaceMarker { } }
namespace com.b03.stores.debug { internal static class NamespaceMarker { } }
