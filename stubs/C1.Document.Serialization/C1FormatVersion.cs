// Stand-in for the outside document library's C1.Document.Serialization.C1FormatVersion: the version text written in <FormatVersion>.
using System;

namespace C1.Document.Serialization
{
    /// <summary>A format version: the definition format number and the version of the product that wrote it.</summary>
    public class C1FormatVersion
    {
        public C1FormatVersion(string version, string productVersion)
        {
            Version = version;
            ProductVersion = productVersion;
        }

        /// <summary>The format number, e.g. "1.0".</summary>
        public string Version { get; private set; }

        /// <summary>The version of the product that wrote the file, or null.</summary>
        public string ProductVersion { get; private set; }

        /// <summary>"version" or "version productVersion"; <see cref="Parse"/> reads it back.</summary>
        public override string ToString()
        {
            return string.IsNullOrEmpty(ProductVersion) ? Version : Version + " " + ProductVersion;
        }

        /// <summary>Parses the text <see cref="ToString"/> writes; returns null (or throws) on empty or malformed text.</summary>
        public static C1FormatVersion Parse(string s, bool throwOnError)
        {
            var parts = (s ?? string.Empty).Trim().Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            System.Version v;
            if (parts.Length == 0 || parts.Length > 2 || !System.Version.TryParse(parts[0], out v)
                || (parts.Length == 2 && !System.Version.TryParse(parts[1], out v)))
            {
                if (throwOnError)
                    throw new FormatException("Invalid format version: '" + s + "'.");
                return null;
            }
            return new C1FormatVersion(parts[0], parts.Length == 2 ? parts[1] : null);
        }
    }
}
