// Stand-in for the outside document library's C1.Document.Serialization XML document wrappers (XmlDocumentWrapperBase, XmlDocumentWrapper, XDocumentWrapper).
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace C1.Document.Serialization
{
    /// <summary>A loaded XML document; <see cref="Root"/> is the document node itself.</summary>
    public abstract class XmlDocumentWrapperBase
    {
        protected XmlDocumentWrapperBase(XmlDocument document, string fileName)
        {
            Document = document;
            FileName = fileName;
        }

        /// <summary>The document node (so "Reports" selects the document element).</summary>
        public XmlNodeWrapperBase Root
        {
            get { return new XmlNodeWrapper(Document); }
        }

        /// <summary>The file the document was read from, or null.</summary>
        public string FileName { get; protected set; }

        /// <summary>The document's base URI (the file name when read from a file).</summary>
        public string BaseURI
        {
            get { return !string.IsNullOrEmpty(FileName) ? FileName : Document.BaseURI; }
        }

        /// <summary>The underlying System.Xml document.</summary>
        public XmlDocument Document { get; private set; }
    }

    /// <summary>A document read through System.Xml.</summary>
    public class XmlDocumentWrapper : XmlDocumentWrapperBase
    {
        protected XmlDocumentWrapper(XmlDocument document, string fileName) : base(document, fileName)
        {
        }

        public static XmlDocumentWrapper FromXmlDocument(XmlDocument doc)
        {
            if (doc == null)
                throw new ArgumentNullException("doc");
            string file = null;
            Uri uri;
            if (!string.IsNullOrEmpty(doc.BaseURI) && Uri.TryCreate(doc.BaseURI, UriKind.Absolute, out uri) && uri.IsFile)
                file = uri.LocalPath;
            return new XmlDocumentWrapper(doc, file);
        }

        public static XmlDocumentWrapper FromStream(Stream stream)
        {
            var doc = new XmlDocument();
            doc.Load(stream);
            var fs = stream as FileStream;
            return new XmlDocumentWrapper(doc, fs != null ? fs.Name : null);
        }

        public static XmlDocumentWrapper FromString(string content)
        {
            var doc = new XmlDocument();
            doc.LoadXml(content);
            return new XmlDocumentWrapper(doc, null);
        }

        public static XmlDocumentWrapper FromFile(string filePath)
        {
            var doc = new XmlDocument();
            doc.Load(filePath);
            return new XmlDocumentWrapper(doc, Path.GetFullPath(filePath));
        }
    }

    /// <summary>A document given as a LINQ to XML XDocument; it is copied into a System.Xml document.</summary>
    public class XDocumentWrapper : XmlDocumentWrapperBase
    {
        protected XDocumentWrapper(XmlDocument document, string fileName) : base(document, fileName)
        {
        }

        public static XDocumentWrapper FromXDocument(XDocument doc)
        {
            if (doc == null)
                throw new ArgumentNullException("doc");
            var xml = new XmlDocument();
            using (var reader = doc.CreateReader())
                xml.Load(reader);
            string file = null;
            Uri uri;
            if (!string.IsNullOrEmpty(doc.BaseUri) && Uri.TryCreate(doc.BaseUri, UriKind.Absolute, out uri) && uri.IsFile)
                file = uri.LocalPath;
            return new XDocumentWrapper(xml, file);
        }

        public static XDocumentWrapper FromString(string content)
        {
            return FromXDocument(XDocument.Parse(content));
        }
    }
}
