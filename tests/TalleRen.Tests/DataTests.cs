/*
 * Checks that a report's data source reads records from every input it accepts: objects handed in
 * (tables, views, lists, custom recordsets, data sets), a connection string with a record source,
 * an external recordset loaded from an assembly, and records shaped by filter, sort, limit and
 * calculated fields. Most tests put one field in the detail section, render, and compare the texts
 * joined by "|" with the expected names in record order. DataFiles builds a private SQLite
 * database and XML file per test and removes them on dispose, so each test wraps it in a using.
 * The last tests choose the main data source by name and nest two groups.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using TalleRen;
using Xunit;

namespace TalleRen.Tests
{
    public class DataTests
    {
        /// <summary>A person of the list handed in as data.</summary>
        public class Person
        {
            public string Name { get; set; }
            public int Age { get; set; }
        }

        /// <summary>A recordset over the five people; names carry an optional prefix.</summary>
        public class PeopleRecordset : IC1FlexReportRecordset
        {
            /// <summary>
            /// Each recordset owns its own table; column 0 is read as the name and column 1 as the
            /// age.
            /// </summary>
            readonly DataTable _t = TestReports.People();
            readonly string _prefix;
            /// <summary>
            /// Cursor over the rows: 0 is the first row and Rows.Count means past the end, which is
            /// what EOF reports.
            /// </summary>
            int _pos;
            public PeopleRecordset(string prefix = "") { _prefix = prefix; }
            public string[] GetFieldNames() => new[] { "Name", "Age" };
            public Type[] GetFieldTypes() => new[] { typeof(string), typeof(int) };
            /// <summary>
            /// Only the name gets the prefix: with prefix "x" the first row reads "xAnn", while the
            /// age is returned as stored.
            /// </summary>
            public object GetFieldValue(int i) => i == 0 ? _prefix + _t.Rows[_pos][0] : _t.Rows[_pos][1];
            public bool BOF() => _pos == 0;
            public bool EOF() => _pos >= _t.Rows.Count;
            public void MoveFirst() => _pos = 0;
            public void MoveLast() => _pos = _t.Rows.Count - 1;
            /// <summary>
            /// MoveNext stops at Rows.Count, so EOF stays true once reached; MovePrevious likewise
            /// stops at row 0.
            /// </summary>
            public void MoveNext() { if (_pos < _t.Rows.Count) _pos++; }
            public void MovePrevious() { if (_pos > 0) _pos--; }
            /// <summary>
            /// A bookmark is just the row index, so SetBookmark with a value from GetBookmark
            /// returns to that same row.
            /// </summary>
            public int GetBookmark() => _pos;
            public void SetBookmark(int b) => _pos = b;
            public int Count => _t.Rows.Count;
        }

        /// <summary>The external object ExternalObjectLink loads from this assembly; Params becomes the name prefix.</summary>
        public class PeopleExternal : IC1FlexReportExternalRecordset
        {
            public string Params { get; set; }
            /// <summary>
            /// Every call gives a new recordset at row 0; in
            /// ExternalObjectComesFromItsAssemblyWithItsParams the text after the semicolon, "x",
            /// arrives here as Params and the names come out as "xAnn" and so on.
            /// </summary>
            public IC1FlexReportRecordset GetRecordset() => new PeopleRecordset(Params);
        }

        /// <summary>A temp folder with an SQLite file and an XML data file holding the people; deleted on dispose.</summary>
        internal sealed class DataFiles : IDisposable
        {
            /// <summary>
            /// The "N" format gives 32 hex digits without hyphens, so every instance gets its own
            /// folder and tests running side by side never share files.
            /// </summary>
            public readonly string Dir = Path.Combine(Path.GetTempPath(), "talleren-data-" + Guid.NewGuid().ToString("N"));
            public string Db => Path.Combine(Dir, "people.db");
            public string Xml => Path.Combine(Dir, "people.xml");

            public DataFiles()
            {
                Directory.CreateDirectory(Dir);
                // Opening a connection to a file that does not exist yet makes SQLite create it,
                // inside the folder created just before.
                using (var c = new System.Data.SQLite.SQLiteConnection("Data Source=" + Db))
                {
                    c.Open();
                    var cmd = c.CreateCommand();
                    // Oslo holds Ann 31, Cid 40 and Eve 52; Rome holds Bob 25 and Dan 19. The SQL
                    // and parameter tests choose their expected names from these ages and cities.
                    cmd.CommandText = "create table People(Name text, Age integer, City text);"
                        + "insert into People values('Ann',31,'Oslo'),('Bob',25,'Rome'),('Cid',40,'Oslo'),('Dan',19,'Rome'),('Eve',52,'Oslo');";
                    cmd.ExecuteNonQuery();
                }
                // Two People elements and one Other element: record source "People" reads Ann|Bob,
                // and "Other" reads Zed.
                File.WriteAllText(Xml, "<Data><People><Name>Ann</Name></People><People><Name>Bob</Name></People>"
                    + "<Other><Name>Zed</Name></Other></Data>");
            }

            /// <summary>A report with "=Name" in the detail over ConnectionString + RecordSource.</summary>
            public FlexReport Report(string connection, string recordSource)
            {
                var r = TestReports.New();
                TestReports.AddText(r, SectionTypeEnum.Detail, "Name");
                // The placeholders {db} and {xml} let the InlineData rows stay constant while the
                // real paths change per test.
                r.DataSource.ConnectionString = connection.Replace("{db}", Db).Replace("{xml}", Xml);
                r.DataSource.RecordSource = recordSource;
                return r;
            }

            public void Dispose()
            {
                // Pooled connections can keep people.db open; clearing the pools first lets the
                // folder be deleted.
                System.Data.SQLite.SQLiteConnection.ClearAllPools();
                // A file still held only leaves the folder behind; any exception other than
                // IOException still fails the test.
                try { Directory.Delete(Dir, true); } catch (IOException) { }
            }
        }

        static string Texts(FlexReport r) => string.Join("|", TestReports.RenderTexts(r));

        /// <summary>
        /// The recordset may be null when the test supplies ConnectionString and RecordSource
        /// instead, as the external-object test does.
        /// </summary>
        static FlexReport Names(object recordset)
        {
            var r = TestReports.New();
            TestReports.AddText(r, SectionTypeEnum.Detail, "Name");
            r.DataSource.Recordset = recordset;
            return r;
        }

        [Theory]
        [InlineData("DataTable")]
        [InlineData("DataView")]
        [InlineData("List")]
        [InlineData("Recordset")]
        [InlineData("DataSet")]
        public void HandedInObjectShowsItsRecords(string kind)
        {
            // The default arm is a DataSet whose first table, "Other", is empty, so the right
            // table has to be named.
            object data = kind switch
            {
                "DataTable" => TestReports.People(),
                "DataView" => TestReports.People().DefaultView,
                "List" => TestReports.People().Rows.Cast<DataRow>().Select(d => new Person { Name = (string)d["Name"], Age = (int)d["Age"] }).ToList(),
                "Recordset" => new PeopleRecordset(),
                _ => new DataSet { Tables = { new DataTable("Other"), TestReports.People() } },
            };
            var r = Names(data);
            // Only the DataSet case needs RecordSource; the other inputs hold exactly one set of
            // records.
            if (kind == "DataSet")
                r.DataSource.RecordSource = "People";
            Assert.Equal("Ann|Bob|Cid|Dan|Eve", Texts(r));
        }

        /// <summary>
        /// Each row gives the connection string, the record source (SQL, a table name or an XML
        /// element name), the provider and the expected names. Both connection string forms are
        /// tried with the Standard provider, and the XML file is tried with Standard and with
        /// XmlFile.
        /// </summary>
        [Theory]
        [InlineData("Data Source={db}", "select Name from People where Age > 30 order by Age", DataProvider.Standard, "Ann|Cid|Eve")]
        [InlineData("Driver=SQLite3;Database={db}", "select Name from People where City = 'Rome'", DataProvider.Standard, "Bob|Dan")]
        [InlineData("Driver=SQLite3;Database={db}", "People", DataProvider.ODBC, "Ann|Bob|Cid|Dan|Eve")]
        [InlineData("Data Source={db}", "People", DataProvider.DbProviderFactory, "Ann|Bob|Cid|Dan|Eve")]
        [InlineData("{xml}", "People", DataProvider.Standard, "Ann|Bob")]
        [InlineData("{xml}", "Other", DataProvider.XmlFile, "Zed")]
        public void ConnectionStringAndRecordSourceReachTheLink(string connection, string recordSource, DataProvider provider, string expected)
        {
            using var files = new DataFiles();
            var r = files.Report(connection, recordSource);
            r.DataSource.DataProvider = provider;
            // DbProviderFactory picks its provider by FactoryName, here the invariant name of the
            // SQLite ADO.NET provider.
            if (provider == DataProvider.DbProviderFactory)
                r.DataSource.FactoryName = "System.Data.SQLite";
            Assert.Equal(expected, Texts(r));
        }

        [Fact]
        public void ExternalObjectComesFromItsAssemblyWithItsParams()
        {
            var r = Names(null);
            // The connection string is the test assembly's path, and the record source is the
            // type's full name, then ";", then the parameter text.
            r.DataSource.ConnectionString = typeof(PeopleExternal).Assembly.Location;
            r.DataSource.RecordSource = typeof(PeopleExternal).FullName + ";x";
            Assert.Equal("xAnn|xBob|xCid|xDan|xEve", Texts(r));
        }

        [Fact]
        public void MissingDatabaseFileFailsWithTheProviderMessage()
        {
            using var files = new DataFiles();
            // The "no" subfolder does not exist, so SQLite cannot create the file, and opening
            // fails even though the temp folder exists.
            var r = files.Report("Data Source=" + Path.Combine(files.Dir, "no", "such.db"), "People");
            r.DataSource.DataProvider = DataProvider.SQLite;
            var e = Assert.Throws<DataAccessException>(() => r.Render());
            // The provider's own wording must appear inside the DataAccessException message.
            Assert.Contains("unable to open database file", e.Message);
        }

        [Theory]
        [InlineData("AdoFilter", "Ann 31|Cid 40|Eve 52")]
        [InlineData("VbsFilter", "Bob 25|Dan 19")]
        [InlineData("SortDescending", "Eve 52|Cid 40|Ann 31|Bob 25|Dan 19")]
        [InlineData("MaxRecords", "Ann 31|Bob 25")]
        [InlineData("Calculated", "Ann 62|Bob 50|Cid 80|Dan 38|Eve 104")]
        [InlineData("CalculatedAfterAColumnsName", "Ann 62|Bob 50|Cid 80|Dan 38|Eve 104")]
        public void FilterSortLimitAndCalculatedFieldShapeTheRecords(string kind, string expected)
        {
            var table = TestReports.People();
            var r = TestReports.New();
            // The Calculated rows print Twice instead of Age, so Ann aged 31 prints as "Ann 62".
            TestReports.AddText(r, SectionTypeEnum.Detail, kind.StartsWith("Calculated") ? "Name & \" \" & Twice" : "Name & \" \" & Age");
            var ds = r.DataSource;
            ds.Recordset = table;
            switch (kind)
            {
                case "AdoFilter": ds.Filter = "Age > 30"; break;
                // The VBScript syntax quotes strings with double quotes; Rome keeps Bob and Dan in
                // source order.
                case "VbsFilter": ds.Filter = "City = \"Rome\""; ds.FilterSyntax = FilterExpressionSyntax.VBScript; break;
                case "SortDescending": ds.SortDefinitions.Add(new SortDefinition("Age", SortDirection.Descending)); break;
                // Only the first two records in source order survive: Ann and Bob.
                case "MaxRecords": ds.MaxRecords = 2; break;
                case "Calculated": ds.CalculatedFields.Add(new CalculatedField("Twice", typeof(int), "Age * 2")); break;
                case "CalculatedAfterAColumnsName":
                    // a calculated field named like a column of the table is left out; the next one still gets its values
                    ds.CalculatedFields.Add(new CalculatedField("Age", typeof(int), "0"));
                    ds.CalculatedFields.Add(new CalculatedField("Twice", typeof(int), "Age * 2"));
                    break;
            }
            Assert.Equal(expected, Texts(r));
            // The caller's own table keeps its columns and rows.
            Assert.Equal(3, table.Columns.Count);
            Assert.Equal(5, table.Rows.Count);
        }

        // A filtered list of strings is read into a table of the strings' properties; the indexer is not one of them.
        [Fact]
        public void ListOfStringsIsFilteredByTheirLength()
        {
            var r = TestReports.New();
            TestReports.AddText(r, SectionTypeEnum.Detail, "Length");
            r.DataSource.Recordset = new List<string> { "Ann", "Cora", "Ivan" };
            // "Ann" has length 3 and is dropped; "Cora" and "Ivan" both have length 4, which gives
            // "4|4".
            r.DataSource.Filter = "Length > 3";
            Assert.Equal("4|4", Texts(r));
        }

        [Fact]
        public void DataSourceNameChoosesTheMainDataSource()
        {
            var r = Names(TestReports.People());
            r.DataSources.Add(new DataSource { Name = "Second", Recordset = new PeopleRecordset("s") });
            // Without this the first data source, without a prefix, would be read; the "s" prefix
            // in the expected text proves the records come from "Second".
            r.DataSourceName = "Second";
            Assert.Equal("sAnn|sBob|sCid|sDan|sEve", Texts(r));
        }

        [Fact]
        public void NestedGroupsPrintHeadersAndFootersInOrder()
        {
            var r = Names(TestReports.People());
            // Outer group by city, ascending: Oslo before Rome.
            var g1 = TestReports.AddGroup(r, "ByCity", "City", SortEnum.Ascending);
            // Inner group by decade, descending within each city: Eve 52 is decade 5, Cid 40
            // decade 4, Ann 31 decade 3.
            var g2 = TestReports.AddGroup(r, "ByDecade", "Int(Age / 10)", SortEnum.Descending);
            // Group sections are hidden until made visible and given a height, so all four are set
            // up alike.
            foreach (var s in new[] { g1.SectionHeader, g1.SectionFooter, g2.SectionHeader, g2.SectionFooter })
            {
                s.Visible = true;
                s.Height = 300;
            }
            TestReports.AddText(r, g1.SectionHeader.Type, "\"H1 \" & City");
            // Count(Name) counts the records of the finished group: Oslo has 3 and Rome has 2.
            TestReports.AddText(r, g1.SectionFooter.Type, "\"F1 \" & City & \" n=\" & Count(Name)");
            TestReports.AddText(r, g2.SectionHeader.Type, "\"H2 \" & Int(Age / 10)");
            TestReports.AddText(r, g2.SectionFooter.Type, "\"F2 \" & Int(Age / 10)");
            // Every decade holds a single person, so each H2 and F2 pair wraps exactly one name,
            // and each city's F1 follows its last decade.
            Assert.Equal("H1 Oslo|H2 5|Eve|F2 5|H2 4|Cid|F2 4|H2 3|Ann|F2 3|F1 Oslo n=3|"
                + "H1 Rome|H2 2|Bob|F2 2|H2 1|Dan|F2 1|F1 Rome n=2", Texts(r));

            // Removing the outer group removes its sections and their fields.
            ((System.Collections.IList)r.Groups).RemoveAt(0);
            // With only the decade group left, all five sort descending together: 5 Eve, 4 Cid, 3
            // Ann, 2 Bob, 1 Dan.
            Assert.Equal("H2 5|Eve|F2 5|H2 4|Cid|F2 4|H2 3|Ann|F2 3|H2 2|Bob|F2 2|H2 1|Dan|F2 1", Texts(r));
        }
    }
}
