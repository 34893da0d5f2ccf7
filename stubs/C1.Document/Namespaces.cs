// Stand-in for namespaces of the outside document library that src imports (using lines) but calls nothing from; each needs one type to exist.
namespace C1.Document.Text { internal static class NamespaceMarker { } }
namespace C1.Document.Text.Html { internal static class NamespaceMarker { } }
namespace C1.Document.Text.Rtf { internal static class NamespaceMarker { } }
namespace C1.Document.Text.Docx { internal static class NamespaceMarker { } }
namespace C1.Document.Text.Xlsx { internal static class NamespaceMarker { } }
namespace C1.Document.Text.Wdp { internal static class NamespaceMarker { } }
namespace C1.Document.Toc { internal static class NamespaceMarker { } }
namespace C1.Document.Tables { internal static class NamespaceMarker { } }
namespace C1.Document.ObjectModel { internal static class NamespaceMarker { } }
namespace C1.Document.Drawing { internal static class NamespaceMarker { } }
