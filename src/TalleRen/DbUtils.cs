using System.Data;
using System.Globalization;
using System.IO;

namespace TalleRen
{
    /// <summary>
    /// Reads XML data files into <see cref="DataSet"/> objects for <see cref="XmlLink"/>.
    /// </summary>
    internal static class DbUtils
    {
        /// <summary>
        /// Reads tables and rows. An inline schema gives the column types; without one, the tables
        /// and their string columns are inferred from the elements.
        /// </summary>
        public static DataSet ReadXmlDataSet(Stream stream)
        {
            DataSet ds = new DataSet();
            ds.Locale = CultureInfo.InvariantCulture;
            ds.ReadXml(stream, XmlReadMode.Auto);
            return ds;
        }

        /// <summary>
        /// Reads the tables and columns only: the inline schema when there is one, else the
        /// structure inferred from the elements. Throws when the stream is not XML.
        /// </summary>
        public static DataSet ReadXmlSchema(Stream stream)
        {
            DataSet ds = new DataSet();
            ds.Locale = CultureInfo.InvariantCulture;
            ds.InferXmlSchema(stream, null);
            return ds;
        }
    }
}
