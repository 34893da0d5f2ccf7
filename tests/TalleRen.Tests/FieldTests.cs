/*
 * Builds small reports in code, one field kind at a time, renders them and checks the text, bounds
 * and style of the fragments on the rendered pages. Png makes pictures of a known pixel size. Add
 * places a field at twip coordinates in a section. People binds a report to the shared people
 * table. Rendered renders and collects one fragment type from every page in page order. Rendered
 * calls Render on each use, so a test may change a field and render the same report again, as the
 * check box test does three times.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using C1.Document;
using C1.Interop;
using SkiaSharp;
using TalleRen;
using Xunit;
using ChartTrendLine = TalleRen.FlexChart.TrendLine;
using DocChart = C1.Document.FlexChart.Chart;
using ReportSeries = TalleRen.FlexChart.Series;

namespace TalleRen.Tests
{
    /// <summary>Each field kind rendered into a report and read back from the pages.</summary>
    public class FieldTests
    {
        /// <summary>A PNG of w x h pixels (SkiaSharp writes no resolution, so it is read at 96 dpi: 15 twips a pixel).</summary>
        static byte[] Png(int w, int h)
        {
            using var bmp = new SKBitmap(w, h);
            bmp.Erase(SKColors.SteelBlue);
            using var img = SKImage.FromBitmap(bmp);
            // SkiaSharp writes no pHYs chunk here, so the picture is read at the 96 dpi fallback:
            // 96 x 48 px is 1 x 0.5 inch, or 1440 x 720 twips.
            using var data = img.Encode(SKEncodedImageFormat.Png, 100);
            return data.ToArray();
        }

        /// <summary>Renders the report and returns the fragments of type T of all pages, in page order.</summary>
        static List<T> Rendered<T>(FlexReport r) where T : RenderFragment
        {
            // PageCount and GetLoadedPage reflect this render, so it must come first; OfType drops
            // fragments of other kinds, and pages are walked in index order so fragments keep page
            // order.
            r.Render();
            var all = new List<T>();
            for (int i = 0; i < r.PageCount; i++)
                all.AddRange(r.GetLoadedPage(i).GetAllFragments().OfType<T>());
            return all;
        }

        static T Add<T>(FlexReport r, T f, double left, double top, double width, double height, SectionTypeEnum section = SectionTypeEnum.Detail) where T : FieldBase
        {
            // Names come from the field count before the add, so the first field added to a new
            // report is "f0" and later ones "f1", "f2" and so on.
            f.Name = "f" + r.Fields.Count;
            f.Left = left;
            f.Top = top;
            f.Width = width;
            f.Height = height;
            f.Section = section;
            r.Fields.Add(f);
            return f;
        }

        /// <summary>
        /// Judging by the assertions below, the table holds five rows in this order: Ann 31, Bob
        /// 25, Cid 40, Dan 19, Eve 52, with Ann, Cid and Eve in Oslo and Bob and Dan in Rome.
        /// </summary>
        static FlexReport People()
        {
            var r = TestReports.New();
            r.DataSource.Recordset = TestReports.People();
            return r;
        }

        [Fact]
        public void TextFieldShowsItsValueInItsFormatAndTheReportCulture()
        {
            var r = People();
            // German culture swaps the separators: the group mark is a period and the decimal mark
            // a comma.
            r.Culture = new CultureInfo("de-DE");
            TestReports.AddText(r, SectionTypeEnum.Detail, "Age * 1000 / 3").Format = "#,##0.00";
            // Ann comes first: 31 * 1000 / 3 = 10333.33..., which "#,##0.00" under de-DE writes as
            // 10.333,33.
            Assert.Equal("10.333,33", TestReports.RenderTexts(r)[0]);
        }

        // Alignment, word wrap, the text direction and the font (the report's, unless the field sets its own) reach the
        // rendered text; an auto-width field takes the width of its text.
        [Fact]
        public void TextFieldLaysOutItsTextByAlignmentWrapDirectionAndAutoWidth()
        {
            var r = TestReports.New();
            // Field a does not set RightToLeft and is expected to inherit true from the report,
            // while field b turns it off explicitly.
            r.RightToLeft = true;
            r.Font.Font = new C1.Util.Font("Courier New", 20);
            var a = TestReports.AddText(r, SectionTypeEnum.Detail, "\"a\"");
            a.Align = FieldAlignEnum.RightMiddle;
            a.WordWrap = false;
            TestReports.AddText(r, SectionTypeEnum.Detail, "\"b\"", 300).RightToLeft = false;
            foreach (var (text, top) in new[] { ("short", 600), ("a much longer text", 900) })
            {
                var w = TestReports.AddText(r, SectionTypeEnum.Detail, "\"" + text + "\"", top);
                w.Width = 100;
                w.AutoWidth = AutoSizeBehavior.CanGrow;
            }
            // The auto-width texts sit at tops 600 and 900, so the detail must be tall enough to
            // hold them.
            r.Sections.Detail.Height = 1200;
            // ToDictionary throws on duplicate keys, so the test relies on each text appearing
            // exactly once in the output.
            var frags = Rendered<RenderFragment>(r).Where(f => !string.IsNullOrEmpty(f.GetText())).ToDictionary(f => f.GetText());
            Style sa = frags["a"].RenderObject.Style, sb = frags["b"].RenderObject.Style;
            Assert.Equal((AlignHorzEnum.Right, AlignVertEnum.Center, false, true), (sa.TextAlignHorz, sa.TextAlignVert, sa.WordWrap, sa.RightToLeft));
            Assert.Equal((true, false), (sb.WordWrap, sb.RightToLeft));
            // the report's font is the fields' font
            Assert.Equal(("Courier New", 20f), (sb.FontName, sb.FontSize));
            double shortWidth = frags["short"].GetPageBounds().Width, longWidth = frags["a much longer text"].GetPageBounds().Width;
            // Both auto-width fields start at 100 twips and must grow past it; the 18-character
            // text must come out more than twice as wide as the 5-character one.
            Assert.True(shortWidth > 100 && longWidth > 2 * shortWidth, $"{shortWidth} {longWidth}");
        }

        [Fact]
        public void ImageFieldTakesTheSizeOfAPictureFromAFileBytesAnExpressionOrBytesOfTheRecord()
        {
            // A GUID-named temporary folder keeps parallel runs apart; the finally block deletes
            // it recursively even when an assertion fails.
            string dir = Path.Combine(Path.GetTempPath(), "talleren-img-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string file = Path.Combine(dir, "pic.png");
                File.WriteAllBytes(file, Png(96, 48));
                var photos = new DataTable();
                photos.Columns.Add("Photo", typeof(byte[]));
                // The two records carry pictures of different sizes, so the record-bound field
                // must be resized for each record rather than once.
                photos.Rows.Add(Png(32, 16));
                photos.Rows.Add(Png(64, 80));

                var r = TestReports.New();
                r.DataSource.Recordset = photos;
                // The four sources are a file path, a column name, raw bytes and an "=" expression
                // that yields the path. Fragments come out record by record in field order, which
                // gives the eight expected sizes.
                foreach (var (picture, left) in new[] { ((object)file, 0d), ("Photo", 3000d), (Png(16, 8), 5000d), ("=\"" + file + "\"", 6000d) })
                {
                    var f = Add(r, new ImageField(), left, 0, 100, 100);
                    f.Picture = picture;
                    // GrowAndShrink on both axes lets the 100 x 100 box grow (96 px to 1440 twips)
                    // or shrink (16 px to 240 twips) to fit the picture.
                    f.AutoWidth = AutoSizeBehavior.GrowAndShrink;
                    f.AutoHeight = AutoSizeBehavior.GrowAndShrink;
                }

                // file picture (also through the expression) on both records: 96 x 48 px; the record's bytes: 32 x 16 px,
                // then 64 x 80 px; the field's own bytes: 16 x 8 px
                Assert.Equal(new[] { (1440d, 720d), (480d, 240d), (240d, 120d), (1440d, 720d), (1440d, 720d), (960d, 1200d), (240d, 120d), (1440d, 720d) },
                    Rendered<RenderImageFragment>(r).Select(i => (Math.Round(i.Bounds.Width, 3), Math.Round(i.Bounds.Height, 3))));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        // The picture fills the field by its scale and sits where its alignment puts it.
        [Theory]
        [InlineData(PictureScaleEnum.Clip, false, true, false)]
        [InlineData(PictureScaleEnum.Stretch, true, false, false)]
        [InlineData(PictureScaleEnum.Scale, true, true, false)]
        [InlineData(PictureScaleEnum.Tile, false, true, true)]
        public void ImageFieldScalesAndAlignsItsPicture(PictureScaleEnum scale, bool stretch, bool keepAspectRatio, bool tile)
        {
            var r = TestReports.New();
            // The 10 x 20 px picture is far smaller than the 3000 x 3000 field, so a fragment the
            // size of the field shows that scaling is expressed through ImageAlign rather than by
            // resizing the fragment.
            Add(r, new ImageField { Picture = Png(10, 20), PictureScale = scale, PictureAlign = PictureAlignEnum.RightBottom }, 0, 0, 3000, 3000);
            var image = Assert.Single(Rendered<RenderImageFragment>(r));
            ImageAlign a = image.RenderObject.Style.ImageAlign;
            Assert.Equal((3000d, 3000d), (image.Bounds.Width, image.Bounds.Height));
            Assert.Equal((ImageAlignHorzEnum.Right, ImageAlignVertEnum.Bottom), (a.AlignHorz, a.AlignVert));
            // Per case: Clip keeps aspect without stretching, Stretch stretches and ignores
            // aspect, Scale stretches and keeps aspect, and Tile tiles and keeps aspect. Only the
            // horizontal tile flag is checked.
            Assert.Equal((stretch, stretch, keepAspectRatio, tile), (a.StretchHorz, a.StretchVert, a.KeepAspectRatio, a.TileHorz));
        }

        [Fact]
        public void BarCodeIsSizedFromItsContent()
        {
            var codes = new DataTable();
            codes.Columns.Add("Code");
            codes.Rows.Add("A1");
            codes.Rows.Add("TALLEREN-0123456789-TALLEREN-0123456789");
            var r = TestReports.New();
            r.DataSource.Recordset = codes;
            // The 10 x 10 starting size is a placeholder; with GrowAndShrink the QR symbol's own
            // size decides the bounds.
            var f = Add(r, new BarCodeField { BarCode = BarCodeEnum.Qrcode }, 0, 0, 10, 10);
            f.Text.Expression = "Code";
            f.AutoWidth = AutoSizeBehavior.GrowAndShrink;
            f.AutoHeight = AutoSizeBehavior.GrowAndShrink;

            var bars = Rendered<RenderBarCodeFragment>(r);
            Assert.Equal(new[] { "A1", "TALLEREN-0123456789-TALLEREN-0123456789" }, bars.Select(b => b.RenderObject.Text));
            Assert.All(bars, b => Assert.Equal(BarCodeEnum.Qrcode, b.RenderObject.BarCodeType));
            Rect small = bars[0].Bounds, big = bars[1].Bounds;
            // The longer text needs more QR modules, so it draws wider; only the relative width is
            // asserted, not exact sizes.
            Assert.True(big.Width > small.Width, $"{big.Width} > {small.Width}");
        }

        [Fact]
        public void CheckBoxIsCheckedOrNotByItsValueExpression()
        {
            var r = People();
            var f = Add(r, new CheckBoxField(), 0, 0, 3000, 300);
            // Age > 30 is true for Ann 31, Cid 40 and Eve 52 and false for Bob 25 and Dan 19,
            // which gives the on/off pattern below.
            f.Value.Expression = "Age > 30";
            f.Text.Expression = "Name";
            // the symbols of CheckMarkStyle.CheckBox: checked box, empty box
            const string on = "\uF0FE", off = "\uF0A8";
            // Sorting by page Y then X puts each mark before its caption, which shows the mark is
            // drawn to the left on the same line.
            Assert.Equal(new[] { on, "Ann", off, "Bob", on, "Cid", off, "Dan", on, "Eve" },
                Rendered<RenderValueFragment>(r).OrderBy(t => t.GetPageBounds().Y).ThenBy(t => t.GetPageBounds().X).Select(t => t.GetText()));

            // the Standard style draws the library's own pictures of a checked and an empty box
            f.CheckMark.Style = CheckMarkStyle.Standard;
            // After the style change, the same five values come out as image fragments named by
            // their checked state instead of as symbols.
            Assert.Equal(new[] { "CheckBoxChecked.png", "CheckBoxUnchecked.png", "CheckBoxChecked.png", "CheckBoxUnchecked.png", "CheckBoxChecked.png" },
                Rendered<RenderImageFragment>(r).OrderBy(i => i.GetPageBounds().Y).Select(i => ((RenderImage)i.RenderObject).ImageName));

            // centred, the mark and the caption share the whole field
            f.CheckMark.Style = CheckMarkStyle.CheckBox;
            f.CheckAlign = PictureAlignEnum.CenterMiddle;
            // With the mark centred, the caption keeps the whole 3000 x 300 field rather than the
            // width left beside the mark.
            var caption = Rendered<RenderValueFragment>(r).First(t => t.GetText() == "Ann");
            Assert.Equal((3000d, 300d), (caption.Bounds.Width, caption.Bounds.Height));
        }

        [Theory]
        [InlineData(ShapeType.Rectangle)]
        [InlineData(ShapeType.Ellipse)]
        public void ShapeFieldDrawsItsShapeWithItsLineAndFill(ShapeType type)
        {
            var r = TestReports.New();
            var f = Add(r, new ShapeField { ShapeType = type }, 200, 50, 2000, 250);
            f.Line = new Line(30, Color.Blue, DashStyle.Dash);
            f.ShapeBackColor = Color.Yellow;

            var shape = Assert.Single(Rendered<RenderShapeFragment>(r));
            // A missing Shape counts as a rectangle, so the Rectangle case passes with or without
            // a RectangleShape, while the Ellipse case needs an EllipseShape.
            Assert.Equal(type, shape.RenderObject.Shape?.ShapeType ?? ShapeType.Rectangle);
            Assert.Equal((2000d, 250d), (shape.Bounds.Width, shape.Bounds.Height));
            Style s = shape.RenderObject.Style;
            // Colours are compared by ToArgb because Color.Equals also compares whether a colour
            // is named, so named Blue differs from the same unnamed ARGB value.
            Assert.Equal((30d, Color.Blue.ToArgb(), DashStyle.Dash), (s.ShapeLine.Width, s.ShapeLine.Color.ToArgb(), s.ShapeLine.Style));
            Assert.Equal(Color.Yellow.ToArgb(), s.ShapeFillColor.ToArgb());
        }

        [Fact]
        public void ParagraphShowsItsRunsEachWithItsValueFormatAndLook()
        {
            var r = People();
            var p = Add(r, new ParagraphField(), 0, 0, 5000, 300);
            p.Content.Add("Name: ");
            var name = new ParagraphText { ForeColor = Color.Red };
            name.Text.Expression = "Name";
            name.Font.Font = new C1.Util.Font("Arial", 14, C1.Util.FontStyle.Bold);
            p.Content.Add(name);
            // The "(00.0)" format turns Bob's 25 into "(25.0)" and Eve's 52 into "(52.0)".
            var age = new ParagraphText { Format = "(00.0)" };
            age.Text.Expression = "Age";
            p.Content.Add(age);

            var paragraphs = Rendered<RenderParagraphFragment>(r);
            Assert.Equal(new[] { "Name: Ann(31.0)", "Name: Bob(25.0)", "Name: Cid(40.0)", "Name: Dan(19.0)", "Name: Eve(52.0)" },
                paragraphs.Select(f => f.GetText()));
            var runs = paragraphs[1].RenderObject.Content;
            // Bob's paragraph is checked run by run: the constant, the bound name and the
            // formatted age stay separate runs.
            Assert.Equal(new[] { "Name: ", "Bob", "(25.0)" }, runs.Select(x => x.GetText()));
            Assert.Equal(Color.Red.ToArgb(), runs[1].Style.ForeColor.ToArgb());
            Assert.Equal((14f, C1FontWeight.Bold), (runs[1].Style.FontSize, runs[1].Style.FontWeight));
            // The age run must not take the red colour or bold weight of the run before it: each
            // run's look is its own.
            Assert.NotEqual(Color.Red.ToArgb(), runs[2].Style.ForeColor.ToArgb());
            Assert.NotEqual(C1FontWeight.Bold, runs[2].Style.FontWeight);
        }

        [Fact]
        public void SubreportShowsOnlyItsMastersRecordsAndUsesTheParameterPassedIn()
        {
            var cities = new DataTable();
            cities.Columns.Add("City");
            cities.Columns.Add("Min", typeof(int));
            cities.Rows.Add("Oslo", 35);
            cities.Rows.Add("Rome", 20);
            var master = TestReports.New();
            master.DataSource.Recordset = cities;
            master.Sections.Detail.Height = 600;
            TestReports.AddText(master, SectionTypeEnum.Detail, "City");

            var sub = new FlexReport("sub");
            sub.ReportName = "People";
            sub.Sections.Detail.Visible = true;
            sub.Sections.Detail.Height = 300;
            sub.DataSource.Recordset = TestReports.People();
            sub.Parameters.Add(new ReportParameter { Name = "MinAge", DataType = ParameterType.Int, Value = 0 });
            // With MinAge 35 for Oslo, Ann 31 gets " -" and Cid 40 and Eve 52 get " +"; with 20
            // for Rome, Bob 25 gets " +" and Dan 19 gets " -".
            TestReports.AddText(sub, SectionTypeEnum.Detail, "Name & Iif(Age >= MinAge, \" +\", \" -\")");

            var sf = Add(master, new SubreportField { Subreport = sub }, 0, 300, 5000, 300);
            // The expression builds the filter text per master record, for example City = 'Oslo',
            // so each city shows only its own people.
            sf.SubreportFilter.Expression = "\"City = '\" & City & \"'\"";
            var pv = new ReportParameterValue { Name = "MinAge" };
            // The parameter's default of 0 is replaced on each master record by that record's Min
            // value.
            pv.Value.Expression = "Min";
            sf.ParameterValues.Add(pv);

            // The output alternates each city's name with its filtered people, in master record
            // order.
            Assert.Equal("Oslo|Ann -|Cid +|Eve +|Rome|Bob +|Dan -", string.Join("|", TestReports.RenderTexts(master)));
        }

        [Fact]
        public void ChartSeriesAndTrendLineHoldTheDataValues()
        {
            var r = People();
            r.Sections.Header.Visible = true;
            // The chart goes in the header, so the header must be made visible and given the
            // chart's full 3000-twip height.
            r.Sections.Header.Height = 3000;
            var chart = Add(r, new FlexChartField(), 0, 0, 5000, 3000, SectionTypeEnum.Header);
            chart.XLabelExpression = "Name";
            chart.Series.Add(new ReportSeries { Name = "S1", YExpression = "Age", Label = "Ages" });
            // The trend line has no Label, so it is expected to be named after its Y expression
            // "Age".
            var trend = new ChartTrendLine { Name = "S2", YExpression = "Age", FitType = C1.Chart.FitType.Linear };
            chart.Series.Add(trend);
            chart.Header.Content = "People";
            chart.AxisX.Title = "Name";
            chart.AxisY.Max = 60;
            chart.Legend.Position = C1.Chart.Position.Bottom;

            var c = Assert.IsType<DocChart>(Assert.Single(Rendered<RenderFlexChartFragment>(r)).RenderObject.Chart);
            Assert.Equal(new object[] { "Ann", "Bob", "Cid", "Dan", "Eve" }, c.XItems);
            // a series without a label is named after its Y expression
            Assert.Equal(new[] { "Ages", "Age" }, c.Series.Select(s => s.Text));
            // Both the plain series and the trend line carry the raw ages in record order; the
            // trend line is not replaced by fitted values.
            Assert.All(c.Series, s => Assert.Equal(new[] { 31d, 25, 40, 19, 52 }, s.Columns[0].Values));
            // the trend line reads the fit the drawn series made
            Assert.NotNull(trend.Coefficients);
            // title, axes and legend as set
            Assert.Equal(("People", "Name", 60d, C1.Chart.Position.Bottom), (c.Header.Content, c.AxisX.Title, c.AxisY.Max, c.Legend.Position));
        }

        // Series of two data sources: the X labels are read once, from the first source.
        [Fact]
        public void ChartSeriesOfTwoDataSourcesShareOneSetOfLabels()
        {
            var r = People();
            r.Sections.Header.Visible = true;
            r.Sections.Header.Height = 3000;
            var chart = Add(r, new FlexChartField(), 0, 0, 5000, 3000, SectionTypeEnum.Header);
            chart.XLabelExpression = "Name";
            foreach (var name in new[] { "A", "B" })
            {
                r.DataSources.Add(new DataSource { Name = name, Recordset = TestReports.People() });
                // Each series reads its own copy of the people table through DataSourceName.
                chart.Series.Add(new ReportSeries { Name = "S" + name, YExpression = "Age", DataSourceName = name });
            }

            var c = Assert.IsType<DocChart>(Assert.Single(Rendered<RenderFlexChartFragment>(r)).RenderObject.Chart);
            // Two sources of five rows would give ten labels if each added its own; five labels
            // show they are read once.
            Assert.Equal(new object[] { "Ann", "Bob", "Cid", "Dan", "Eve" }, c.XItems);
        }

        // Values grouped by a category expression, or read from a data source of the chart's own.
        [Theory]
        [InlineData(false, "Oslo,Rome", "123,44")]
        [InlineData(true, "a,b", "1,4")]
        public void ChartSeriesHoldGroupedValuesOrTheValuesOfItsDataSource(bool ownDataSource, string x, string y)
        {
            var r = People();
            r.Sections.Header.Visible = true;
            r.Sections.Header.Height = 3000;
            var chart = Add(r, new FlexChartField(), 0, 0, 5000, 3000, SectionTypeEnum.Header);
            if (ownDataSource)
            {
                var t = new DataTable();
                t.Columns.Add("X");
                t.Columns.Add("Y", typeof(int));
                t.Rows.Add("a", 1);
                t.Rows.Add("b", 4);
                // The chart's own source must be added to the report's DataSources before the
                // chart can name it.
                r.DataSources.Add(new DataSource { Name = "Other", Recordset = t });
                chart.DataSourceName = "Other";
                chart.XLabelExpression = "X";
                chart.Series.Add(new ReportSeries { Name = "S1", YExpression = "Y" });
            }
            else
            {
                // Grouping by City with Sum(Age) gives Oslo 31 + 40 + 52 = 123 and Rome 25 + 19 =
                // 44.
                chart.CategoryGroups.Add(new TalleRen.FlexChart.DataGroup { GroupExpression = "City" });
                chart.Series.Add(new ReportSeries { Name = "S1", YExpression = "Sum(Age)" });
            }

            var c = Assert.IsType<DocChart>(Assert.Single(Rendered<RenderFlexChartFragment>(r)).RenderObject.Chart);
            Assert.Equal(x, string.Join(",", c.XItems));
            // The own-source case expects 1 and 4 from table "Other", which shows the chart
            // ignores the report's people rows.
            Assert.Equal(y, string.Join(",", Assert.Single(c.Series).Columns[0].Values));
        }

        [Theory]
        [InlineData(false, WatermarkVisibility.AllPages, "111")]
        [InlineData(false, WatermarkVisibility.FirstPage, "100")]
        [InlineData(false, WatermarkVisibility.AllButFirstPage, "011")]
        [InlineData(false, WatermarkVisibility.Hidden, "000")]
        [InlineData(true, WatermarkVisibility.AllButFirstPage, "011")]
        public void WatermarkAndOverlayShowOnThePagesTheyAreSetFor(bool overlay, WatermarkVisibility visibility, string pages)
        {
            var r = TestReports.New();
            var t = TestReports.People();
            // Three rows with a page break after each detail give exactly three pages, one per
            // person.
            while (t.Rows.Count > 3)
                t.Rows.RemoveAt(3);
            r.DataSource.Recordset = t;
            r.Sections.Detail.ForcePageBreak = ForcePageBreakEnum.After;
            TestReports.AddText(r, SectionTypeEnum.Detail, "Name");
            Watermark w = overlay ? r.Overlay : r.Watermark;
            w.Text = "DRAFT";
            w.Visibility = visibility;

            r.Render();
            Assert.Equal(3, r.PageCount);
            var texts = Enumerable.Range(0, 3).Select(i => r.GetLoadedPage(i).GetAllFragments()
                .Select(f => f.GetText()).Where(s => !string.IsNullOrEmpty(s)).ToList()).ToList();
            // Each page becomes "1" or "0" by whether "DRAFT" is among its texts, matching the
            // visibility patterns in the cases.
            Assert.Equal(pages, string.Concat(texts.Select(p => p.Contains("DRAFT") ? "1" : "0")));
            // the watermark is laid under the page's content, the overlay over it
            foreach (var p in texts.Where(p => p.Contains("DRAFT")))
                Assert.Equal(overlay ? p.Count - 1 : 0, p.IndexOf("DRAFT"));
        }

        [Fact]
        public void WatermarkPictureIsLaidOverThePageBodyUnderItsContent()
        {
            var r = TestReports.New();
            TestReports.AddText(r, SectionTypeEnum.Detail, "\"x\"");
            r.Watermark.Picture = Png(10, 20);
            r.Watermark.PictureAlign = PictureAlignEnum.CenterMiddle;
            r.Render();
            var fragments = r.GetLoadedPage(0).GetAllFragments().ToList();
            var image = Assert.Single(fragments.OfType<RenderImageFragment>());
            // The image fragment must come before the "x" text in the page's fragments, so it is
            // drawn beneath the content.
            Assert.True(fragments.IndexOf(image) < fragments.FindIndex(f => f.GetText() == "x"));
            // The picture area is the page body, not the 10 x 20 px picture: 1440-twip (one inch)
            // margins and a 9360 x 12960 body, which is 6.5 x 9 inches.
            Assert.Equal((1440d, 1440d, 9360d, 12960d), (image.Bounds.X, image.Bounds.Y, image.Bounds.Width, image.Bounds.Height));
            // CenterMiddle sets both the horizontal and vertical image alignment to Center.
            Assert.Equal((ImageAlignHorzEnum.Center, ImageAlignVertEnum.Center), (image.RenderObject.Style.ImageAlign.AlignHorz, image.RenderObject.Style.ImageAlign.AlignVert));
        }
    }
}
