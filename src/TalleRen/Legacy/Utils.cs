using System;
using System.Drawing;
using System.Globalization;
using C1.Document.Serialization;
using C1.Document;
using C1.Interop;
using C1.Util;

namespace TalleRen.Legacy
{
    /// <summary>
    /// Provides utility methods for Legacy.
    /// </summary>
    public class Utils
    {
        /// <summary>
        /// Parses a string from XML.
        /// </summary>
        /// <param name="node">Node to read from.</param>
        /// <param name="name">Node name.</param>
        /// <param name="defValue">Default value.</param>
        /// <returns>Value.</returns>
        public static string ReadString(XmlNodeWrapperBase node, string name, string defValue)
        {
            XmlNodeWrapperBase subNode = node.SelectSingleNode(name);
            if (subNode == null)
            {
                return defValue;
            }

            return subNode.GetInnerText();
        }

        /// <summary>
        /// Parses an image from XML.
        /// </summary>
        /// <param name="node">Node to read from.</param>
        /// <param name="name">Node name.</param>
        /// <param name="report"><see cref="TalleRen.FlexReport"/>.</param>
        /// <param name="defValue">Default value.</param>
        /// <returns>Value.</returns>
        public static PictureHolder ReadPictureHolder(XmlNodeWrapperBase node, string name, TalleRen.FlexReport report, PictureHolder defValue)
        {
            // The element is looked up by the name that is passed in.
            XmlNodeWrapperBase subNode = node.SelectSingleNode(name);
            if (subNode == null)
            {
                return defValue;
            }
            PictureHolder pictureHolder;
            // The inner text is only decoded as bytes when the encoding attribute is exactly
            // "base64" and the text is non-empty. Otherwise the text is passed on as a path
            // resolved against the report's base path.
            if (subNode.GetAttr("encoding") == "base64" && !string.IsNullOrEmpty(subNode.GetInnerText()))
            {
                try
                {
                    pictureHolder = PictureHolder.FromObject(System.Convert.FromBase64String(subNode.GetInnerText()), null);
                }
                catch
                {
                    // Text that is not valid base64, or that the holder cannot load, yields null
                    // rather than the default value.
                    pictureHolder = null;
                }
            }
            else
            {
                return PictureHolder.FromObject(subNode.GetInnerText(), TalleRen.FlexReport.GetActualBasePath(report));
            }
            return pictureHolder;
        }

        /// <summary>
        /// Parses enumeration from XML.
        /// </summary>
        /// <typeparam name="T">Enum type.</typeparam>
        /// <param name="node">Node to read from.</param>
        /// <param name="name">Node name.</param>
        /// <param name="defValue">Default value.</param>
        /// <returns>Value.</returns>
        public static T ReadEnum<T>(XmlNodeWrapperBase node, string name, T defValue) where T : struct
        {
            XmlNodeWrapperBase subNode = node.SelectSingleNode(name);
            if (subNode == null)
            {
                return defValue;
            }
            string s = subNode.GetInnerText();
            int v;
            // Numeric text is checked before names and is converted without checking that the
            // value is a defined member. For example, "99" yields (T)99 even when T has no such
            // member.
            if (int.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out v))
            {
                return (T)Enum.ToObject(typeof(T), v);
            }

            T result;
            // Name matching ignores case. Empty or unrecognized text falls through to the default
            // value.
            if (Enum.TryParse(s, true, out result))
            {
                return result;
            }

            return defValue;
        }

        /// <summary>
        /// Parses tag from XML.
        /// </summary>
        /// <param name="node">Node to read from.</param>
        /// <param name="name">Node name.</param>
        /// <param name="defValue">Default value.</param>
        /// <returns>Value.</returns>
        public static object ReadTag(XmlNodeWrapperBase node, string name, object defValue)
        {
            XmlNodeWrapperBase subNode = node.SelectSingleNode(name);
            if (subNode == null)
            {
                return defValue;
            }

            // The raw inner text is returned as a string, whatever type the default value has.
            return subNode.GetInnerText();
        }

        /// <summary>
        /// Parses a bool value from XML.
        /// </summary>
        /// <param name="node">Node to read from.</param>
        /// <param name="name">Node name.</param>
        /// <param name="defValue">Default value.</param>
        /// <returns>Value.</returns>
        public static bool ReadBool(XmlNodeWrapperBase node, string name, bool defValue)
        {
            XmlNodeWrapperBase subNode = node.SelectSingleNode(name);
            if (subNode == null)
            {
                return defValue;
            }
            string s = subNode.GetInnerText();
            int v;
            // Any nonzero integer means true, so "2" and "-1" both read as true, and "0" reads as
            // false.
            if (int.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out v))
            {
                return v != 0;
            }

            bool result;
            // This only accepts "true" or "false" in any casing. Any other text, including empty
            // text, returns the default value.
            if (bool.TryParse(s, out result))
            {
                return result;
            }

            return defValue;
        }

        /// <summary>
        /// Parses a nullable bool value from XML.
        /// </summary>
        /// <param name="node">Node to read from.</param>
        /// <param name="name">Node name.</param>
        /// <param name="defValue">Default value.</param>
        /// <returns>Value.</returns>
        public static bool? ReadNullableBool(XmlNodeWrapperBase node, string name, bool? defValue)
        {
            XmlNodeWrapperBase subNode = node.SelectSingleNode(name);
            if (subNode == null)
            {
                return defValue;
            }
            string s = subNode.GetInnerText();
            int v;
            // This follows the same rules as ReadBool. The default value, which may be null, is
            // only returned when the element is missing or the text is neither an integer nor
            // true/false.
            if (int.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out v))
            {
                return v != 0;
            }

            bool result;
            if (bool.TryParse(s, out result))
            {
                return result;
            }

            return defValue;
        }

        /// <summary>
        /// Parses a flag value from XML.
        /// </summary>
        /// <param name="flags">Flags to update.</param>
        /// <param name="mask">Flags mask.</param>
        /// <param name="node">Node to read from.</param>
        /// <param name="name">Node name.</param>
        /// <param name="defValue">Default value.</param>
        public static void ReadFlag(ref int flags, int mask, XmlNodeWrapperBase node, string name, bool defValue)
        {
            bool val = ReadBool(node, name, defValue);
            // Only the bits in the mask are changed. The other bits in the flags stay as they
            // were.
            C1.Document.Utils.SetFlag(ref flags, mask, val);
        }

        /// <summary>
        /// Parses a double value from XML.
        /// </summary>
        /// <param name="node">Node to read from.</param>
        /// <param name="name">Node name.</param>
        /// <param name="defValue">Default value.</param>
        /// <returns>Value.</returns>
        public static double ReadDouble(XmlNodeWrapperBase node, string name, double defValue)
        {
            XmlNodeWrapperBase subNode = node.SelectSingleNode(name);
            if (subNode == null)
            {
                return defValue;
            }

            double v;
            // NumberStyles.Any allows thousands separators under the invariant culture. For
            // example, "1,5" parses as 15 rather than 1.5, and "1.5" parses as 1.5.
            if (!double.TryParse(subNode.GetInnerText(), NumberStyles.Any, CultureInfo.InvariantCulture, out v))
            {
                return defValue;
            }

            return v;
        }

        /// <summary>
        /// Parses a float value from XML.
        /// </summary>
        /// <param name="node">Node to read from.</param>
        /// <param name="name">Node name.</param>
        /// <param name="defValue">Default value.</param>
        /// <returns>Value.</returns>
        public static float ReadFloat(XmlNodeWrapperBase node, string name, float defValue)
        {
            XmlNodeWrapperBase subNode = node.SelectSingleNode(name);
            if (subNode == null)
            {
                return defValue;
            }

            float v;
            if (!float.TryParse(subNode.GetInnerText(), NumberStyles.Any, CultureInfo.InvariantCulture, out v))
            {
                return defValue;
            }

            return v;
        }

        /// <summary>
        /// Parses an int value from XML.
        /// </summary>
        /// <param name="node">Node to read from.</param>
        /// <param name="name">Node name.</param>
        /// <param name="defValue">Default value.</param>
        /// <returns>Value.</returns>
        public static int ReadInt(XmlNodeWrapperBase node, string name, int defValue)
        {
            XmlNodeWrapperBase subNode = node.SelectSingleNode(name);
            if (subNode == null)
            {
                return defValue;
            }

            int v;
            // Text that overflows Int32 or has a nonzero fractional part fails to parse and
            // returns the default value.
            if (!int.TryParse(subNode.GetInnerText(), NumberStyles.Any, CultureInfo.InvariantCulture, out v))
            {
                return defValue;
            }

            return v;
        }

        /// <summary>
        /// Parses an byte value from XML.
        /// </summary>
        /// <param name="node">Node to read from.</param>
        /// <param name="name">Node name.</param>
        /// <param name="defValue">Default value.</param>
        /// <returns>Value.</returns>
        public static byte ReadByte(XmlNodeWrapperBase node, string name, byte defValue)
        {
            XmlNodeWrapperBase subNode = node.SelectSingleNode(name);
            if (subNode == null)
            {
                return defValue;
            }

            byte v;
            // Values outside the 0 to 255 range fail to parse, so the default value is returned
            // instead of a wrapped value.
            if (!byte.TryParse(subNode.GetInnerText(), NumberStyles.Any, CultureInfo.InvariantCulture, out v))
            {
                return defValue;
            }

            return v;
        }

        /// <summary>
        /// Parses a string value into a color.
        /// </summary>
        /// <param name="s">String to parse.</param>
        /// <param name="value">Color object.</param>
        /// <returns>True if the string is a recognized color, false otherwise.</returns>
        public virtual bool TryReadColor(string s, out Color value)
        {
            int v;
            // A numeric string is tried first, so a color name is only used when the text is not
            // an integer.
            if (int.TryParse(s, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out v))
            {
                // The integer packs red in the low byte, then green, then blue, and alpha is
                // always forced to 255. For example, 255 gives pure red and 16711680 (0xFF0000)
                // gives pure blue. Each cast to byte keeps only the low 8 bits, so any higher bits
                // are dropped.
                value = Color.FromArgb(255, (byte)v, (byte)(v >> 8), (byte)(v >> 16));
                return true;
            }

            // When the text is not numeric, it is resolved as a known color name. Only a thrown
            // exception makes this method report false and set the value to transparent.
            try
            {
                value = Color.FromName(s);
                return true;
            }
            catch
            {
                value = C1Colors.Transparent;
                return false;
            }
        }


        /// <summary>
        /// Parses a color value from XML.
        /// </summary>
        /// <param name="node">Node to read from.</param>
        /// <param name="name">Node name.</param>
        /// <param name="defValue">Default value.</param>
        /// <returns>Value.</returns>
        public Color ReadColor(XmlNodeWrapperBase node, string name, Color defValue)
        {
            XmlNodeWrapperBase subNode = node.SelectSingleNode(name);
            if (subNode == null)
            {
                return defValue;
            }

            Color value;
            if (!TryReadColor(subNode.GetInnerText(), out value))
            {
                return defValue;
            }

            return value;
        }

        /// <summary>
        /// Parses an auto height option from XML.
        /// </summary>
        /// <param name="node">Node to read from.</param>
        /// <param name="defValue">Default value.</param>
        /// <returns>Value.</returns>
        public static AutoSizeBehavior ReadAutoHeight(XmlNodeWrapperBase node, AutoSizeBehavior defValue)
        {
            // Each bit is read from its own element, and a missing element keeps the matching bit
            // of the default value. For example, a default of CanGrow with only CanShrink set to 1
            // yields CanGrow | CanShrink. Bits of the default other than these two are not carried
            // into the result.
            bool canGrow = ReadBool( node, "CanGrow", ( defValue & AutoSizeBehavior.CanGrow ) != 0 );
            bool canShrink = ReadBool( node, "CanShrink", ( defValue & AutoSizeBehavior.CanShrink ) != 0 );
            return ( canGrow ? AutoSizeBehavior.CanGrow : 0 ) | ( canShrink ? AutoSizeBehavior.CanShrink : 0 );
        }

        /// <summary>
        /// Parses a font from XML.
        /// </summary>
        /// <param name="fontHolder">FontHolder to update.</param>
        /// <param name="node">Node to read from.</param>
        /// <param name="name">Node name.</param>
        public static void ReadFont(FontHolder fontHolder, XmlNodeWrapperBase node, string name)
        {
            XmlNodeWrapperBase fontNode = node.SelectSingleNode(name);
            if (fontNode == null)
            {
                return;
            }

            string fontName = ReadString(fontNode, "Name", null);
            // The font is applied all-or-nothing. A missing name or an invalid size leaves the
            // holder untouched, with no partial change.
            if (string.IsNullOrEmpty(fontName))
            {
                return;
            }
            // A size of -1 makes a missing or unparsable Size element abort the update, just like
            // a zero or negative size.
            float fontSize = ReadFloat(fontNode, "Size", -1.0f);
            if (fontSize <= 0)
            {
                return;
            }

            // Style flags are combined so that any mix of the four can be set. A style element
            // that is missing or cannot be parsed counts as not set.
            C1.Util.FontStyle style = C1.Util.FontStyle.Regular;
            if (ReadBool(fontNode, "Bold", false))
            {
                style |= C1.Util.FontStyle.Bold;
            }
            if (ReadBool(fontNode, "Italic", false))
            {
                style |= C1.Util.FontStyle.Italic;
            }
            if (ReadBool(fontNode, "Underline", false))
            {
                style |= C1.Util.FontStyle.Underline;
            }
            if (ReadBool(fontNode, "Strikethrough", false))
            {
                style |= C1.Util.FontStyle.Strikethrough;
            }

            fontHolder.Font = new C1.Util.Font(fontName, fontSize, style);
        }

        public static string Unquote(string s)
        {
            // Only one matching pair of delimiters is removed: double quotes, single quotes or
            // hash signs. For example, "'abc'" becomes abc. Mismatched ends, a single character,
            // or null are returned unchanged.
            if (s != null && s.Length >= 2 && ((s.StartsWith("\"") && s.EndsWith("\"")) || (s.StartsWith("'") && s.EndsWith("'")) || (s.StartsWith("#") && s.EndsWith("#"))))
            {
                return s.Substring(1, s.Length - 2);
            }
            return s;
        }
    }
}
