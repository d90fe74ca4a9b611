// The namespaces below are imported by "using" in src, but no type the code uses lives in them.
// C# only lets a namespace be imported once it holds a type, so each holds one empty anchor.

namespace DorteRia.PlayOn.DeepLinkURI { internal static class NamespaceAnchor { } }
namespace ExtensionHelper { internal static class NamespaceAnchor { } }
namespace Ez { internal static class NamespaceAnchor { } }
namespace GameDataEnum { internal static class NamespaceAnchor { } }
namespace GameRequestJson { internal static class NamespaceAnchor { } }
namespace GameStepCheker { internal static class NamespaceAnchor { } }
namespace GameSupport { internal static class NamespaceAnchor { } }
namespace SharedCommunication { internal static class NamespaceAnchor { } }
namespace TPObject { internal static class NamespaceAnchor { } }
namespace utils { internal static class NamespaceAnchor { } }
