// Stand-in for the outside document library's C1.Document.Text.Wdp: a minimal Open Packaging (zip) writer for the word-processing and spreadsheet exports.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace C1.Document.Text.Wdp
{
    /// <summary>Writes an Open Packaging Conventions package: parts, their content types and the root relationship.</summary>
    public class OpcPackageWriter
    {
        private readonly List<KeyValuePair<string, string>> _parts = new List<KeyValuePair<string, string>>();
        private readonly Dictionary<string, string> _types = new Dictionary<string, string>();
        private readonly List<string[]> _rootRels = new List<string[]>();

        /// <summary>Adds an XML part (name without the leading slash) of the content type.</summary>
        public void AddPart(string name, string contentType, string xml)
        {
            _parts.Add(new KeyValuePair<string, string>(name, xml));
            if (contentType != null)
                _types["/" + name] = contentType;
        }

        /// <summary>Adds a relationship of the package itself (e.g. to its main part).</summary>
        public void AddRootRelationship(string id, string type, string target)
        {
            _rootRels.Add(new string[] { id, type, target });
        }

        public void Save(Stream output)
        {
            using (ZipArchive zip = new ZipArchive(output, ZipArchiveMode.Create, true))
            {
                StringBuilder ct = new StringBuilder();
                ct.Append("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>");
                ct.Append("<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\">");
                ct.Append("<Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/>");
                ct.Append("<Default Extension=\"xml\" ContentType=\"application/xml\"/>");
                foreach (KeyValuePair<string, string> t in _types)
                    ct.Append("<Override PartName=\"" + t.Key + "\" ContentType=\"" + t.Value + "\"/>");
                ct.Append("</Types>");
                Entry(zip, "[Content_Types].xml", ct.ToString());

                StringBuilder rels = new StringBuilder();
                rels.Append("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>");
                rels.Append("<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">");
                foreach (string[] r in _rootRels)
                    rels.Append("<Relationship Id=\"" + r[0] + "\" Type=\"" + r[1] + "\" Target=\"" + r[2] + "\"/>");
                rels.Append("</Relationships>");
                Entry(zip, "_rels/.rels", rels.ToString());

                foreach (KeyValuePair<string, string> p in _parts)
                    Entry(zip, p.Key, p.Value);
            }
        }

        private static void Entry(ZipArchive zip, string name, string content)
        {
            ZipArchiveEntry e = zip.CreateEntry(name, CompressionLevel.Optimal);
            using (Stream s = e.Open())
            {
                byte[] b = new UTF8Encoding(false).GetBytes(content);
                s.Write(b, 0, b.Length);
            }
        }

        /// <summary>Escapes text for XML content and attributes; drops characters XML cannot hold.</summary>
        public static string XmlEscape(string s)
        {
            if (s == null)
                return "";
            StringBuilder sb = new StringBuilder(s.Length);
            foreach (char c in s)
            {
                switch (c)
                {
                    case '<': sb.Append("&lt;"); break;
                    case '>': sb.Append("&gt;"); break;
                    case '&': sb.Append("&amp;"); break;
                    case '"': sb.Append("&quot;"); break;
                    default:
                        if (c < ' ' && c != '\t' && c != '\n' && c != '\r')
                            break;
                        sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }
    }
}
