/*
 * Round-trips report definitions through files, streams, XmlDocument, XDocument and the
 * ReportDefinition string, and imports a file in the legacy format. Each test instance gets its
 * own temporary directory, which Dispose deletes. Sample builds a report, Describe flattens a
 * definition into lines that can be compared, and TwoReportsFile writes one file holding two
 * reports by appending a second definition's XML under the saved root. Load(name) with no path
 * switches among the reports cached from the file loaded last, so several tests check which
 * report, and which edits, that cache holds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using C1.Document;
using Xunit;

namespace TalleRen.Tests
{
    /// <summary>
    /// Loading and saving report definitions and importing the legacy format.
    /// FlexReport keeps the reports of the last loaded file in a static cache, which Load(name) reads, so every
    /// test class that loads definitions should share this collection (its tests then never run at the same time).
    /// </summary>
    [Collection("ReportDefinitions")]
    public class SerializationTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so each test gets a fresh
        /// directory of its own.
        /// </summary>
        readonly string _dir = Directory.CreateTempSubdirectory("talleren-serial-").FullName;

        public void Dispose()
        {
            // The delete is recursive because tests leave saved definitions and a data file in the
            // directory.
            Directory.Delete(_dir, true);
        }

        string PathOf(string name)
        {
            return Path.Combine(_dir, name);
        }

        /// <summary>A report with a data source of its own, a group, three fields in three sections and a parameter.</summary>
        static FlexReport Sample(string name, string title)
        {
            var r = TestReports.New();
            r.ReportName = name;
            r.ReportInfo.Title = title;
            r.Layout.Orientation = OrientationEnum.Landscape;
            r.DataSources.Add(new DataSource { Name = "Extra", ConnectionString = "people.xml", RecordSource = "People" });
            // Rendering then reads from Extra, whose relative people.xml one test writes beside
            // the saved definition.
            r.DataSourceName = "Extra";
            var g = TestReports.AddGroup(r, "ByCity", "City", SortEnum.Descending);
            g.SectionHeader.Visible = true;
            g.SectionHeader.Height = 400;
            r.Sections.PageHeader.Visible = true;
            r.Sections.PageHeader.Height = 500;
            TestReports.AddText(r, SectionTypeEnum.PageHeader, "\"" + title + "\"");
            TestReports.AddText(r, SectionTypeEnum.GroupHeader1, "City");
            TestReports.AddText(r, SectionTypeEnum.Detail, "Name & \" \" & Age", 20);
            // A typed parameter lets Describe check that Value comes back as an int and not as
            // text.
            r.Parameters.Add(new ReportParameter { Name = "MinAge", DataType = ParameterType.Int, Value = 20, Prompt = "Minimum age" });
            return r;
        }

        /// <summary>The definition as lines: report settings, sections, groups, fields, data sources, parameters.</summary>
        static List<string> Describe(FlexReport r)
        {
            // Each line joins values with spaces; two definitions match only when every line
            // matches, in the same order.
            var d = new List<string> { $"report {r.ReportName} {r.ReportInfo.Title} {r.Layout.Orientation} {r.DataSourceName}" };
            foreach (Section s in r.Sections)
                d.Add($"section {s.Type} {s.Name} {s.Visible} {s.Height}");
            foreach (Group g in r.Groups)
                d.Add($"group {g.Name} {g.GroupBy} {g.Sort}");
            foreach (FieldBase f in r.Fields)
                d.Add($"field {f.GetType().Name} {f.Name} {f.Section} {f.Left} {f.Top} {f.Width} {f.Height} {(f as TextField)?.Text.Expression}");
            foreach (DataSource s in r.DataSources)
                d.Add($"data {s.Name} {s.ConnectionString} {s.RecordSource}");
            foreach (ReportParameter p in r.Parameters)
                d.Add($"parameter {p.Name} {p.DataType} {p.Value} {p.Value?.GetType().Name} {p.Prompt}");
            return d;
        }

        /// <summary>A saved file holding two reports: "First" (3 fields, title "One") and "Second" (4 fields, title "Two").</summary>
        string TwoReportsFile()
        {
            string path = PathOf("two.flxr");
            // First is saved normally. Second differs by its title and one more field, so Title
            // and Fields.Count tell the two apart.
            Sample("First", "One").Save(path);
            var second = Sample("Second", "Two");
            TestReports.AddText(second, SectionTypeEnum.Detail, "City", 320);
            var doc = new XmlDocument();
            doc.Load(path);
            var fragment = doc.CreateDocumentFragment();
            // The second report's XML is added as a child of the saved file's root element, after
            // First.
            fragment.InnerXml = second.ReportDefinition;
            doc.DocumentElement.AppendChild(fragment);
            doc.Save(path);
            return path;
        }

        [Fact]
        public void SavedReportLoadsAgainWithTheSameDefinition_AndSavesTheSameAgain()
        {
            var r = Sample("Sales", "People by city");
            string first = PathOf("first.flxr"), second = PathOf("second.flxr");
            r.Save(first);

            var loaded = TestReports.New();
            // The out flag reports whether the file needed the legacy conversion; a file in the
            // current format does not.
            loaded.Load(first, "Sales", out bool converted);

            Assert.False(converted);
            Assert.Equal(first, loaded.FileName);
            Assert.Equal(Describe(r), Describe(loaded));
            loaded.Save(second);
            // Saving the loaded copy gives identical text, so a load followed by a save neither
            // drops nor adds anything the writer emits.
            Assert.Equal(File.ReadAllText(first), File.ReadAllText(second));
        }

        [Theory]
        [InlineData("file")]
        [InlineData("stream")]
        [InlineData("XmlDocument")]
        [InlineData("XDocument")]
        public void FileWithTwoReports_ListsBoth_AndLoadByNameSwitchesBetweenThem(string source)
        {
            string path = TwoReportsFile();
            var r = TestReports.New();
            string[] names;
            // the name is matched ignoring case
            switch (source)
            {
                case "file":
                    names = FlexReport.GetReportList(path);
                    r.Load(path, "SECOND");
                    break;
                case "stream":
                    // Each call gets a freshly opened stream, so Load starts reading at the
                    // beginning.
                    using (var s = File.OpenRead(path))
                        names = FlexReport.GetReportList(s);
                    using (var s = File.OpenRead(path))
                        r.Load(s, "SECOND");
                    break;
                case "XmlDocument":
                    var doc = new XmlDocument();
                    doc.Load(path);
                    names = FlexReport.GetReportList(doc);
                    r.Load(doc, "SECOND");
                    break;
                default:
                    var xdoc = XDocument.Load(path);
                    names = FlexReport.GetReportList(xdoc);
                    r.Load(xdoc, "SECOND");
                    break;
            }

            // Names come back in file order.
            Assert.Equal(new[] { "First", "Second" }, names);
            Assert.Equal(("Second", "Two", 4), (r.ReportName, r.ReportInfo.Title, r.Fields.Count));
            // With no path, Load switches among the reports cached from the file just read,
            // whichever of the four sources that file came from.
            r.Load("First");
            Assert.Equal(("First", "One", 3), (r.ReportName, r.ReportInfo.Title, r.Fields.Count));
            r.Load("Second");
            Assert.Equal(("Second", "Two", 4), (r.ReportName, r.ReportInfo.Title, r.Fields.Count));
        }

        [Fact]
        public void LoadByName_KeepsTheEditsOfTheReportItLeaves_AndSaveAllWritesThemWithTheOtherReports()
        {
            string path = TwoReportsFile();
            var r = TestReports.New();
            r.Load(path, "First");
            r.ReportInfo.Title = "Edited";
            TestReports.AddText(r, SectionTypeEnum.Detail, "Age", 320);

            // Moving from First to Second and back must keep the edited title and the added field,
            // which only the cache holds, because the file was never saved.
            r.Load("Second");
            r.Load("First");
            Assert.Equal(("Edited", 4), (r.ReportInfo.Title, r.Fields.Count));
            // the switched report still reads its data file beside the definition, from any current directory
            File.WriteAllText(PathOf("people.xml"), "<Data><People><Name>Ann</Name><Age>31</Age><City>Oslo</City></People></Data>");
            string cwd = Directory.GetCurrentDirectory();
            // The current directory belongs to the whole process, so finally restores it. Moving
            // it to the temp root shows that people.xml is found beside the definition and not in
            // the working directory.
            Directory.SetCurrentDirectory(Path.GetTempPath());
            try { Assert.Contains("Ann 31", TestReports.RenderTexts(r)); }
            finally { Directory.SetCurrentDirectory(cwd); }

            string all = PathOf("all.flxr");
            // The fourth argument writes every cached report, so the edited First and the
            // untouched Second are saved together.
            r.Save(all, false, false, true);
            // The order of the list is not checked, so it is sorted before the comparison.
            Assert.Equal(new[] { "First", "Second" }, FlexReport.GetReportList(all).OrderBy(n => n));
            var copy = TestReports.New();
            copy.Load(all, "First");
            Assert.Equal(("Edited", 4), (copy.ReportInfo.Title, copy.Fields.Count));
            copy.Load(all, "Second");
            Assert.Equal(("Two", 4), (copy.ReportInfo.Title, copy.Fields.Count));
        }

        [Fact]
        public void LoadWithoutLoadAll_KeepsOnlyTheLoadedReport()
        {
            var doc = new XmlDocument();
            doc.Load(TwoReportsFile());
            var r = TestReports.New();
            // The last argument, false, keeps only Second in the cache, so switching to First
            // finds nothing.
            r.Load(doc, "Second", out bool converted, false);
            Assert.Equal(("Second", 4), (r.ReportName, r.Fields.Count));
            Assert.Throws<ArgumentException>(() => r.Load("First"));
        }

        // With embedImages the picture of a file travels in the definition; without, the field keeps only the path.
        [Theory]
        [InlineData(true, 150d)]
        [InlineData(false, 0d)]
        public void SaveWithEmbeddedImages_KeepsThePictureOnceItsFileIsGone(bool embedImages, double width)
        {
            string png = PathOf("pic.png");
            // Writes a blank 10 by 20 pixel bitmap to disk as a PNG.
            using (var bmp = new SkiaSharp.SKBitmap(10, 20))
            using (var img = SkiaSharp.SKImage.FromBitmap(bmp))
            using (var data = img.Encode(SkiaSharp.SKEncodedImageFormat.Png, 100))
                File.WriteAllBytes(png, data.ToArray());
            var r = TestReports.New();
            r.ReportName = "Pictures";
            r.Fields.Add(new ImageField { Name = "Pic", Width = 100, Height = 100, Section = SectionTypeEnum.Detail, Picture = png,
                AutoWidth = AutoSizeBehavior.GrowAndShrink, AutoHeight = AutoSizeBehavior.GrowAndShrink });
            string path = PathOf("pictures.flxr");
            // The second argument chooses embedding. The picture file is deleted right after
            // saving, so only an embedded copy can survive.
            r.Save(path, embedImages, false);
            File.Delete(png);

            var loaded = TestReports.New();
            loaded.Load(path, "Pictures");
            // The report is rendered before its pages are read; the first page then holds the
            // single image fragment.
            loaded.Render();
            // 10 x 20 pixels at 96 dpi
            var image = Assert.Single(loaded.GetLoadedPage(0).GetAllFragments().OfType<RenderImageFragment>());
            // Worked: 10 pixels at 96 dpi is 10 / 96 inch, which is 150 at 1440 units per inch,
            // and the 20-pixel height doubles that. Once the picture is lost, the image has zero
            // size.
            Assert.Equal((width, 2 * width), (Math.Round(image.Bounds.Width, 3), Math.Round(image.Bounds.Height, 3)));
        }

        [Fact]
        public void UnknownReportNameOrFileWithoutReports_FailWithTheCodesMessages_AndLeaveTheLoadedReport()
        {
            string path = TwoReportsFile();
            var r = TestReports.New();
            r.Load(path, null);
            Assert.Equal("First", r.ReportName);  // no name: the first report

            // Switching through the cache and loading with an explicit path both quote the missing
            // name and the file in the same message.
            var e = Assert.Throws<ArgumentException>(() => r.Load("Nope"));
            Assert.Equal($"Report 'Nope' not found in '{path}'.", e.Message);
            e = Assert.Throws<ArgumentException>(() => r.Load(path, "Nope"));
            Assert.Equal($"Report 'Nope' not found in '{path}'.", e.Message);
            // A failed Load leaves the report as it was: still First, with its three fields.
            Assert.Equal(("First", 3), (r.ReportName, r.Fields.Count));

            string empty = PathOf("empty.flxr"), other = PathOf("other.xml");
            File.WriteAllText(empty, "<Reports><FormatVersion>1.0</FormatVersion></Reports>");
            File.WriteAllText(other, "<Other><Report><Name>First</Name></Report></Other>");
            // A Reports root with no Report element gives null, not an empty array.
            Assert.Null(FlexReport.GetReportList(empty));
            // Covers an empty file, with and without a name, and a file whose root is not Reports
            // even though it holds a Report element.
            foreach (var (file, name) in new[] { (empty, "First"), (empty, null), (other, "First") })
            {
                e = Assert.Throws<ArgumentException>(() => r.Load(file, name));
                Assert.Equal($"File '{file}' does not contain any report definitions.", e.Message);
            }
            Assert.Equal(("First", 3), (r.ReportName, r.Fields.Count));

            string bad = PathOf("bad.flxr");
            File.WriteAllText(bad, "<Reports><FormatVersion>not a version</FormatVersion><Report><Name>X</Name></Report></Reports>");
            // A FormatVersion that does not parse rejects the whole definition with a message of
            // its own.
            e = Assert.Throws<ArgumentException>(() => r.Load(bad, "X"));
            Assert.Equal("Invalid report definition.", e.Message);
        }

        [Fact]
        public void ReportDefinitionAndCopyDefinitionFrom_CarryTheWholeDefinition()
        {
            var r = Sample("Sales", "People by city");
            var expected = Describe(r);

            var viaString = TestReports.New();
            // Assigning the XML string replaces the whole definition of viaString.
            viaString.ReportDefinition = r.ReportDefinition;
            Assert.Equal(expected, Describe(viaString));
            // Writing the definition, reading it back and writing it again gives the same string.
            Assert.Equal(r.ReportDefinition, viaString.ReportDefinition);

            var copy = TestReports.New();
            copy.CopyDefinitionFrom(r);
            Assert.Equal(r.ReportDefinition, copy.ReportDefinition);
            // the copy is a copy: editing it leaves the source alone
            copy.Fields[0].Left = 999;
            copy.Groups[0].GroupBy = "Age";
            // Index 1 is Sample's Extra source, which follows at least one source the report
            // already had.
            copy.DataSources[1].RecordSource = "select 1";
            // Describe of the source is unchanged, so none of the copy's edits reach the source
            // report.
            Assert.Equal(expected, Describe(r));

            // a subreport field keeps its outline setting
            r.Fields.Add(new SubreportField { Name = "Sub", OutlinesVisible = false });
            viaString.ReportDefinition = r.ReportDefinition;
            Assert.False(((SubreportField)viaString.Fields["Sub"]).OutlinesVisible);

            // A null definition resets the report to an empty one: no name, no groups or fields,
            // and only its five fixed sections.
            viaString.ReportDefinition = null;
            Assert.Equal((null, 5, 0, 0), (viaString.ReportName, viaString.Sections.Count, viaString.Groups.Count, viaString.Fields.Count));
        }

        // A definition in the legacy format (no FormatVersion): numbers for enums, -1/0 for booleans, BGR colours.
        // "Old" has no version (older than the current one), "New" carries the current version.
        const string Legacy = @"<Reports>
  <Report>
    <Name>Old</Name>
    <ReportInfo><Title>Legacy people</Title></ReportInfo>
    <DataSource><ConnectionString>Data Source=people.db</ConnectionString><RecordSource>People</RecordSource><RecordSourceType>4</RecordSourceType></DataSource>
    <Layout><Width>9000</Width><Orientation>2</Orientation></Layout>
    <RightToLeft>-1</RightToLeft>
    <Groups><Group><Name>ByCity</Name><GroupBy>City</GroupBy><Sort>2</Sort></Group></Groups>
    <Sections>
      <Section><Name>Detail</Name><Type>0</Type><Height>300</Height><Visible>-1</Visible></Section>
      <Section><Name>Header</Name><Type>1</Type><Height>0</Height><Visible>0</Visible></Section>
      <Section><Name>Footer</Name><Type>2</Type><Height>0</Height><Visible>0</Visible></Section>
      <Section><Name>PageHeader</Name><Type>3</Type><Height>450</Height><Visible>-1</Visible></Section>
      <Section><Name>PageFooter</Name><Type>4</Type><Height>0</Height><Visible>0</Visible></Section>
      <Section><Name>CityHeader</Name><Type>5</Type><Height>400</Height><Visible>-1</Visible></Section>
      <Section><Name>CityFooter</Name><Type>6</Type><Height>0</Height><Visible>0</Visible></Section>
    </Sections>
    <Fields>
      <Field><Name>Title</Name><Section>3</Section><Left>100</Left><Top>50</Top><Width>6000</Width><Height>350</Height>
        <Text>People</Text><Align>4</Align><ForeColor>255</ForeColor><BackColor>16711680</BackColor><BackStyle>1</BackStyle><LineSpacing>150</LineSpacing></Field>
      <Field><Name>CityBox</Name><Section>5</Section><Left>0</Left><Top>0</Top><Width>3000</Width><Height>300</Height>
        <Text>City</Text><Calculated>-1</Calculated><BackColor>16711680</BackColor></Field>
      <Field><Name>Person</Name><Section>0</Section><Left>300</Left><Top>0</Top><Width>4000</Width><Height>300</Height>
        <Text>Name &amp; "" "" &amp; Age</Text><Calculated>-1</Calculated><Visible>0</Visible></Field>
    </Fields>
  </Report>
  <Report version=""2.6.20091.52011"">
    <Name>New</Name>
    <Fields>
      <Field><Name>Only</Name><Section>0</Section><Width>1000</Width><Height>300</Height><Text>x</Text><Calculated>-1</Calculated><LineSpacing>150</LineSpacing></Field>
      <Field><Name>Code</Name><Section>0</Section><Text>x</Text><CustomField asm=""Legacy.Fields"" class=""Legacy.Fields.QRCode""/></Field>
    </Fields>
  </Report>
</Reports>";

        [Fact]
        public void LegacyDefinition_LoadsConverted_ReadingNumbersBooleansAndBgrColoursTheLegacyWay()
        {
            string path = PathOf("legacy.xml");
            File.WriteAllText(path, Legacy);
            var r = TestReports.New();

            // The name matches regardless of case, so "old" finds Old, and converted comes back
            // true for the legacy file.
            r.Load(path, "old", out bool converted);

            Assert.True(converted);
            Assert.Equal(("Old", "Legacy people", "People"), (r.ReportName, r.ReportInfo.Title, r.DataSources[0].RecordSource));
            Assert.Equal(("ByCity", "City", SortEnum.Descending), (r.Groups[0].Name, r.Groups[0].GroupBy, r.Groups[0].Sort));
            // The five report sections plus the group's header and footer make 7.
            Assert.Equal(7, r.Sections.Count);
            // The legacy section of type 5 becomes the first group's header, visible and 400 high.
            Assert.Equal((true, 400.0), (r.Groups[0].SectionHeader.Visible, r.Groups[0].SectionHeader.Height));
            // Calculated set to -1 turns Text into an expression, shown here with a leading =.
            // Title has no Calculated element, so it keeps People as a plain value.
            Assert.Equal(new[]
            {
                "Title PageHeader 100 50 6000 350 People",
                "CityBox GroupHeader1 0 0 3000 300 =City",
                "Person Detail 300 0 4000 300 =Name & \" \" & Age",
            }, r.Fields.Cast<Field>().Select(f => $"{f.Name} {f.Section} {f.Left} {f.Top} {f.Width} {f.Height} {(f.Text.IsExpression ? "=" + f.Text.Expression : f.Text.Value)}"));
            var title = (Field)r.Fields["Title"];
            var city = (Field)r.Fields["CityBox"];
            var person = (Field)r.Fields["Person"];

            Assert.Equal(OrientationEnum.Landscape, r.Layout.Orientation);  // 2
            Assert.Equal(RecordSourceType.StoredProcedure, r.DataSources[0].RecordSourceType);  // 4
            Assert.True(r.RightToLeft);  // -1, on the report node
            Assert.Equal((true, false), (r.Sections.Detail.Visible, r.Sections.Header.Visible));  // -1 / 0
            Assert.Equal((true, false), (city.Visible, person.Visible));  // missing / 0
            Assert.Equal(FieldAlignEnum.CenterMiddle, title.Align);  // 4
            Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), title.ForeColor.ToArgb());  // 255 is red in BGR
            // a field with BackStyle keeps its back colour (16711680 is blue in BGR); once any field has BackStyle,
            // a field without it is transparent
            Assert.Equal(Color.FromArgb(0, 0, 255).ToArgb(), ((C1SolidBrush)title.Background).Color.ToArgb());
            // An alpha of 0 marks a transparent background.
            Assert.Equal(0, ((C1SolidBrush)city.Background).Color.A);
            // a definition older than the current version gets normal line spacing; the current one keeps its own
            Assert.Equal(100.0, title.LineSpacing);

            r.Load("New");  // read the legacy way again
            var only = (Field)r.Fields[0];
            // New comes from the cache of the legacy file, so FileName still points at that file,
            // and because New carries the current version it keeps LineSpacing 150.
            Assert.Equal(("New", "Only", "x", 150.0, path), (r.ReportName, only.Name, only.Text.Expression, only.LineSpacing, r.FileName));
            // a QR code custom field becomes a QR bar code
            Assert.Equal(BarCodeEnum.Qrcode, ((BarCodeField)r.Fields[1]).BarCode);
        }
    }
}
