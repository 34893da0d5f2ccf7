using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using C1.Document;
using C1.Interop;
using TalleRen;
using Xunit;

namespace TalleRen.Tests
{
    public class RenderingTests
    {
        // Letter paper with one-inch margins, in twips: the body runs from 1440 to 14400.
        const double Margin = 1440, PageHeight = 15840;

        /// <summary>Sixty records: N from 1 to 60, G = g0, g1, g2 for each twenty.</summary>
        static DataTable Sixty()
        {
            var t = new DataTable("T");
            t.Columns.Add("N", typeof(int));
            t.Columns.Add("G");
            for (int i = 1; i <= 60; i++)
                t.Rows.Add(i, "g" + (i - 1) / 20);
            return t;
        }

        /// <summary>A report over <see cref="Sixty"/> showing "r{N}" in its detail (300 twips a record).</summary>
        static FlexReport SixtyReport()
        {
            var r = TestReports.New();
            r.DataSource.Recordset = Sixty();
            TestReports.AddText(r, SectionTypeEnum.Detail, "\"r\" & N").Width = 2000;
            return r;
        }

        /// <summary><see cref="SixtyReport"/> grouped by G, with "GH g" before and "GF g" after each group.</summary>
        static FlexReport Grouped()
        {
            var r = SixtyReport();
            var g = TestReports.AddGroup(r, "ByG", "G", SortEnum.Ascending);
            Show(r, g.SectionHeader, "\"GH \" & G");
            Show(r, g.SectionFooter, "\"GF \" & G");
            return r;
        }

        /// <summary>Makes a section visible, 300 twips high, showing <paramref name="expression"/>.</summary>
        static void Show(FlexReport r, Section s, string expression)
        {
            s.Visible = true;
            s.Height = 300;
            TestReports.AddText(r, s.Type, expression);
        }

        /// <summary>What the grouped report holds, in order.</summary>
        static List<string> GroupedTexts()
        {
            var list = new List<string>();
            for (int g = 0; g < 3; g++)
            {
                list.Add("GH g" + g);
                list.AddRange(Enumerable.Range(20 * g + 1, 20).Select(n => "r" + n));
                list.Add("GF g" + g);
            }
            return list;
        }

        /// <summary>The text fragments of a page by text, with their page bounds.</summary>
        static Dictionary<string, RenderFragment> Fragments(C1Page page)
        {
            var d = new Dictionary<string, RenderFragment>();
            foreach (RenderFragment f in page.GetAllFragments())
                if (!string.IsNullOrEmpty(f.GetText()))
                    d[f.GetText()] = f;
            return d;
        }

        /// <summary>The fragment of the section holding <paramref name="f"/> (the child of the page's section fragment).</summary>
        static RenderFragment SectionOf(RenderFragment f)
        {
            while (f.ParentFragment != null && f.ParentFragment.ParentFragment != null)
                f = f.ParentFragment;
            return f;
        }

        [Fact]
        public void SixtyRecords_RunOverPages_WithPageHeaderAndFooterOnEach()
        {
            var r = SixtyReport();
            Show(r, r.Sections.PageHeader, "\"PH \" & Page");
            Show(r, r.Sections.PageFooter, "\"PF \" & Page");
            var pages = TestReports.Render(r);
            Assert.True(pages.Count >= 2, "expected several pages, got " + pages.Count);
            for (int i = 0; i < pages.Count; i++)
            {
                Assert.Equal("PH " + (i + 1), pages[i].First());
                Assert.Equal("PF " + (i + 1), pages[i].Last());
                // The footer sits on the bottom margin, not below the last record.
                Rect footer = Fragments(r.GetLoadedPage(i))["PF " + (i + 1)].GetPageBounds();
                Assert.Equal(PageHeight - Margin, footer.Y + footer.Height);
            }
            var records = pages.SelectMany(p => p.Skip(1).Take(p.Count - 2)).ToList();
            Assert.Equal(Enumerable.Range(1, 60).Select(n => "r" + n), records);
        }

        [Fact]
        public async Task RenderAsync_GivesTheSamePages()
        {
            var r = SixtyReport();
            var pages = TestReports.Render(r);
            await r.RenderAsync();
            Assert.Equal(pages.Count, r.PageCount);
            Assert.Equal(pages, Enumerable.Range(0, r.PageCount).Select(i => TestReports.PageTexts(r.GetLoadedPage(i))));
        }

        // Changes between BeginUpdate and EndUpdate raise ReportDefinitionChanged once, at the outermost EndUpdate.
        [Fact]
        public void BeginUpdate_HoldsTheChangeNotificationUntilTheLastEndUpdate()
        {
            var r = TestReports.New();
            int changed = 0;
            r.ReportDefinitionChanged += (s, e) => changed++;
            r.BeginUpdate();
            r.BeginUpdate();
            r.SetDirty();
            r.LabelOffset = 3;
            r.EndUpdate();
            Assert.Equal(0, changed);
            r.EndUpdate();
            Assert.Equal(1, changed);
        }

        [Fact]
        public void Groups_HeaderBeforeAndFooterAfterEachGroup()
        {
            Assert.Equal(GroupedTexts(), TestReports.RenderTexts(Grouped()));
        }

        [Fact]
        public void GroupHeader_ForcePageBreakBefore_StartsEachGroupOnANewPage()
        {
            var r = Grouped();
            r.Groups[0].SectionHeader.ForcePageBreak = ForcePageBreakEnum.Before;
            var pages = TestReports.Render(r);
            Assert.Equal(3, pages.Count);
            for (int g = 0; g < 3; g++)
                Assert.Equal(GroupedTexts().Skip(22 * g).Take(22), pages[g]);
        }

        // A CanGrow field with long text makes its section taller and pushes the next record down,
        // unless the section itself may not grow.
        [Theory]
        [InlineData(AutoSizeBehavior.CanGrow, true)]
        [InlineData(AutoSizeBehavior.None, false)]
        public void CanGrowField_WithLongText_MakesSectionTaller(AutoSizeBehavior sectionHeight, bool grows)
        {
            var r = TestReports.New();
            r.DataSource.Recordset = TestReports.People();
            string longText = string.Join(" ", Enumerable.Repeat("word", 200));
            var f = TestReports.AddText(r, SectionTypeEnum.Detail, "IIf(Name = \"Bob\", \"" + longText + "\", Name)");
            f.AutoHeight = AutoSizeBehavior.CanGrow;
            r.Sections.Detail.AutoHeight = sectionHeight;
            r.Render();
            var frags = Fragments(r.GetLoadedPage(0));
            Rect bob = SectionOf(frags[longText]).GetPageBounds();
            Rect ann = SectionOf(frags["Ann"]).GetPageBounds();
            Assert.Equal(300, ann.Height);
            Assert.Equal(grows, bob.Height > 300);
            Assert.True(frags[longText].GetPageBounds().Height > 300, "the field itself grows");
            Assert.Equal(bob.Y + bob.Height, frags["Cid"].GetPageBounds().Y);
        }

        // A CanShrink field left empty makes its section shorter when the section and its sub-section may shrink.
        [Fact]
        public void CanShrinkField_WhenEmpty_MakesSectionShorter()
        {
            var r = TestReports.New();
            r.DataSource.Recordset = TestReports.People();
            r.Sections.Detail.Height = 600;
            TestReports.AddText(r, SectionTypeEnum.Detail, "Name");
            TestReports.AddText(r, SectionTypeEnum.Detail, "IIf(Name = \"Bob\", \"\", \"x\")", 300).AutoHeight = AutoSizeBehavior.CanShrink;
            r.Sections.Detail.AutoHeight = AutoSizeBehavior.GrowAndShrink;
            r.Sections.Detail.SubSections[0].AutoHeight = AutoSizeBehavior.GrowAndShrink;
            r.Render();
            var frags = Fragments(r.GetLoadedPage(0));
            Assert.Equal(300, frags["Cid"].GetPageBounds().Y - frags["Bob"].GetPageBounds().Y);
        }

        // A section too tall for the rest of the page is split over two pages, or moved whole to the next one.
        [Theory]
        [InlineData(SplitBehavior.SplitIfNeeded, true)]
        [InlineData(SplitBehavior.KeepTogether, false)]
        public void SplitBehavior_SplitsOrMovesATallSection(SplitBehavior split, bool splits)
        {
            var r = TestReports.New();
            r.DataSource.Recordset = TestReports.People();
            r.Sections.Detail.Height = 5000;
            TestReports.AddText(r, SectionTypeEnum.Detail, "Name");
            TestReports.AddText(r, SectionTypeEnum.Detail, "\"end \" & Name", 4700);
            r.Sections.Detail.SplitBehavior = split;
            r.Sections.Detail.SubSections[0].SplitBehavior = split;
            var pages = TestReports.Render(r);
            // two records fill 10000 of the 12960 twips of a page; the third does not fit
            Assert.Equal(splits, pages[0].Contains("Cid"));
            Assert.Contains("end Cid", pages[1]);
        }

        // A text field taller than a page is itself split: every page holds a part of it within the page body.
        [Fact]
        public void TallTextField_IsSplitOverPages()
        {
            var r = TestReports.New();
            r.Sections.Detail.CanGrow = true;
            r.Sections.Detail.SplitBehavior = SplitBehavior.SplitIfNeeded;
            var f = TestReports.AddText(r, SectionTypeEnum.Detail, "\"" + string.Join(" ", Enumerable.Range(1, 400).Select(i => "w" + i)) + "\"");
            f.Width = 1000;
            f.AutoHeight = AutoSizeBehavior.CanGrow;
            f.SplitVertBehavior = SplitBehavior.SplitIfNeeded;
            r.Render();
            Assert.True(r.PageCount > 1);
            for (int i = 0; i < r.PageCount; i++)
                Assert.All(Fragments(r.GetLoadedPage(i)).Values, t => Assert.True(t.GetPageBounds().Bottom <= PageHeight - Margin));
        }

        // A second sub-section of the detail shows its own fields below the first.
        [Fact]
        public void SubSections_StackTheirFieldsInTheSection()
        {
            var r = TestReports.New();
            r.DataSource.Recordset = TestReports.People();
            TestReports.AddText(r, SectionTypeEnum.Detail, "Name");
            r.Sections.Detail.SubSections.Add().Height = 400;
            TestReports.AddText(r, SectionTypeEnum.Detail, "\"sub \" & Name").SubSectionIndex = 1;
            r.Render();
            var frags = Fragments(r.GetLoadedPage(0));
            Assert.Equal(300, frags["sub Ann"].GetPageBounds().Y - frags["Ann"].GetPageBounds().Y);
            Assert.Equal(700, frags["Bob"].GetPageBounds().Y - frags["Ann"].GetPageBounds().Y);

            // a page header whose sub-section prints at its bottom keeps its own height below the top margin, also on
            // the pages that follow
            r.Sections.PageHeader.Visible = true;
            r.Sections.PageHeader.SubSections.Add().Height = 300;
            r.Sections.PageHeader.SubSections[1].PrintAtPageBottom = true;
            TestReports.AddText(r, SectionTypeEnum.PageHeader, "\"PH\"").SubSectionIndex = 1;
            r.Sections.Detail.SubSections[1].Height = 5000;
            r.Render();
            Rect header = SectionOf(Fragments(r.GetLoadedPage(1))["PH"]).GetPageBounds();
            Assert.Equal((Margin, 300d), (header.Y, header.Height));
        }

        [Fact]
        public void PageSettings_GivePaperSizeOrientationAndMargins()
        {
            var r = TestReports.New();
            r.Layout.PaperSize = C1PaperSize.A4;
            r.Layout.Orientation = OrientationEnum.Landscape;
            r.Layout.MarginLeft = 720;
            r.Layout.MarginTop = 360;
            TestReports.AddText(r, SectionTypeEnum.Detail, "\"x\"");
            r.Render();
            C1Page page = r.GetLoadedPage(0);
            // A4 is 210 x 297 mm, here turned on its side
            Assert.Equal((16838d, 11906d), (Math.Round(page.FullWidth), Math.Round(page.FullHeight)));
            Rect x = Fragments(page)["x"].GetPageBounds();
            Assert.Equal((720d, 360d), (x.X, x.Y));
            // Auto orientation turns the page when two columns no longer fit, also when they are set after a render
            var auto = TestReports.New();
            TestReports.AddText(auto, SectionTypeEnum.Detail, "\"x\"");
            auto.Render();
            auto.Layout.Columns = 2;
            auto.Render();
            Assert.Equal(15840d, auto.GetLoadedPage(0).FullWidth);
        }

        // Two columns 4000 twips wide: AcrossDown fills rows left to right, Down fills the first column first.
        [Theory]
        [InlineData(ColumnLayoutEnum.AcrossDown)]
        [InlineData(ColumnLayoutEnum.Down)]
        public void TwoColumns_PlaceRecordsByColumnLayout(ColumnLayoutEnum layout)
        {
            var r = SixtyReport();
            r.Layout.Width = 4000;
            r.Layout.Columns = 2;
            r.Layout.ColumnLayout = layout;
            r.Render();
            Assert.Equal(1, r.PageCount);
            var frags = Fragments(r.GetLoadedPage(0));
            Assert.Equal(Enumerable.Range(1, 60).Select(n => "r" + n).OrderBy(s => s), frags.Keys.OrderBy(s => s));
            Rect r1 = frags["r1"].GetPageBounds(), r2 = frags["r2"].GetPageBounds(), r3 = frags["r3"].GetPageBounds();
            Assert.Equal((Margin, Margin), (r1.X, r1.Y));
            if (layout == ColumnLayoutEnum.AcrossDown)
            {
                Assert.Equal((Margin + 4000, Margin), (r2.X, r2.Y));
                Assert.Equal((Margin, Margin + 300), (r3.X, r3.Y));
            }
            else
            {
                Assert.Equal((Margin, Margin + 300), (r2.X, r2.Y));
                var second = frags.Values.Select(x => x.GetPageBounds()).Where(b => b.X == Margin + 4000).ToList();
                Assert.NotEmpty(second);
                Assert.Equal(Margin, second.Min(b => b.Y));
            }
        }

        // In columns a group footer printed at the page bottom sits on the bottom margin; the next group starts
        // the next column.
        [Fact]
        public void TwoColumns_GroupFooterAtPageBottom_EndsEachColumn()
        {
            var r = Grouped();
            r.Layout.Width = 4000;
            r.Layout.Columns = 2;
            r.Groups[0].SectionFooter.PrintAtPageBottom = true;
            r.Render();
            var footers = Enumerable.Range(0, r.PageCount).SelectMany(i => Fragments(r.GetLoadedPage(i)))
                .Where(kv => kv.Key.StartsWith("GF")).Select(kv => kv.Value.GetPageBounds()).ToList();
            Assert.Equal(3, footers.Count);
            Assert.All(footers, b => Assert.Equal(PageHeight - Margin - 300, b.Y));
            Assert.Equal(Margin + 4000, footers[1].X);
        }

        // Labels fill across like AcrossDown; LabelOffset skips the labels already used on the sheet (4 of 3 columns:
        // one row and one label).
        [Fact]
        public void Labels_StartAfterTheLabelOffset()
        {
            var r = SixtyReport();
            r.Layout.Width = 3000;
            r.Layout.Columns = 3;
            r.Layout.ColumnLayout = ColumnLayoutEnum.Labels;
            r.LabelOffset = 4;
            r.Render();
            var frags = Fragments(r.GetLoadedPage(0));
            Assert.Equal(new[] { (Margin + 3000, Margin + 300), (Margin + 6000, Margin + 300), (Margin, Margin + 600) },
                new[] { "r1", "r2", "r3" }.Select(t => (frags[t].GetPageBounds().X, frags[t].GetPageBounds().Y)));
        }

        // A field below a growing field moves down with it; IncludingSiblingFields also moves a field below
        // the grown field's neighbour.
        [Theory]
        [InlineData(GrowShrinkModeEnum.TalleRen, false)]
        [InlineData(GrowShrinkModeEnum.IncludingSiblingFields, true)]
        public void GrowShrinkMode_DecidesWhichFieldsMoveBelowAGrowingField(GrowShrinkModeEnum mode, bool siblingMoves)
        {
            var r = TestReports.New();
            r.Sections.Detail.Height = 600;
            string words = string.Join(" ", Enumerable.Repeat("word", 60));
            var grows = TestReports.AddText(r, SectionTypeEnum.Detail, "\"" + words + "\"");
            grows.Width = 2000;
            grows.AutoHeight = AutoSizeBehavior.CanGrow;
            TestReports.AddText(r, SectionTypeEnum.Detail, "\"below\"", 300).Width = 2000;
            var right = TestReports.AddText(r, SectionTypeEnum.Detail, "\"right\"");
            var belowRight = TestReports.AddText(r, SectionTypeEnum.Detail, "\"below right\"", 300);
            right.Left = belowRight.Left = 3000;
            right.Width = belowRight.Width = 2000;
            r.GrowShrinkMode = mode;
            r.Render();
            var frags = Fragments(r.GetLoadedPage(0));
            double grownBottom = frags[words].GetPageBounds().Bottom;
            Assert.Equal(grownBottom, frags["below"].GetPageBounds().Y);
            Assert.Equal(siblingMoves ? grownBottom : Margin + 300, frags["below right"].GetPageBounds().Y);
        }

        [Fact]
        public void ReportEvents_ComeInOrder()
        {
            var r = Grouped();
            Show(r, r.Sections.PageHeader, "\"PH \" & Page");
            var header = r.Groups[0].SectionHeader.Type;
            var log = new List<string>();
            r.StartReport += (s, e) => log.Add("StartReport");
            r.EndReport += (s, e) => log.Add("EndReport");
            r.NoData += (s, e) => log.Add("NoData");
            r.StartPage += (s, e) => log.Add("StartPage " + e.Page);
            r.EndPage += (s, e) => log.Add("EndPage " + e.Page);
            r.StartSection += (s, e) => log.Add("StartSection " + e.Section);
            r.PrintSection += (s, e) => log.Add("PrintSection " + e.Section);
            r.Render();
            Assert.Equal(2, r.PageCount);
            Assert.Equal(new[] { "StartReport", "StartPage 1", "EndPage 1", "StartPage 2", "EndPage 2", "EndReport" },
                log.Where(l => !l.Contains("Section")));
            // Sections print between the first StartPage and the last EndPage, each formatted (StartSection) before it prints.
            int firstPage = log.IndexOf("StartPage 1"), lastPage = log.IndexOf("EndPage 2");
            Assert.All(log.Select((l, i) => (l, i)).Where(x => x.l.StartsWith("PrintSection")), x => Assert.InRange(x.i, firstPage, lastPage));
            var detail = log.Where(l => l.EndsWith(" Detail")).ToList();
            Assert.Equal(Enumerable.Range(0, 120).Select(i => i % 2 == 0 ? "StartSection Detail" : "PrintSection Detail"), detail);
            Assert.Equal(2, log.Count(l => l == "PrintSection PageHeader"));
            Assert.Equal(3, log.Count(l => l == "PrintSection " + header));
            Assert.True(log.IndexOf("PrintSection " + header) < log.IndexOf("PrintSection Detail"), "group header prints before its details");
        }

        // NoData fires for an empty source; Cancel set there renders no page, yet EndReport still fires.
        [Theory]
        [InlineData(false, 1)]
        [InlineData(true, 0)]
        public void NoData_FiresForEmptySource_AndMayCancel(bool cancel, int pageCount)
        {
            var r = TestReports.New();
            r.DataSource.Recordset = TestReports.People().Clone();
            TestReports.AddText(r, SectionTypeEnum.Detail, "Name");
            var log = new List<string>();
            r.StartReport += (s, e) => log.Add("StartReport");
            r.NoData += (s, e) => { log.Add("NoData"); r.Cancel = cancel; };
            r.EndReport += (s, e) => log.Add("EndReport");
            r.Render();
            Assert.Equal(new[] { "StartReport", "NoData", "EndReport" }, log);
            Assert.Equal(pageCount, r.PageCount);
        }

        [Fact]
        public void Cancel_InStartPage_StopsTheReport_AndIsClearedByTheNextRender()
        {
            var r = Grouped();
            bool cancel = true, ended = false;
            r.StartPage += (s, e) => { if (cancel && e.Page == 2) r.Cancel = true; };
            r.EndReport += (s, e) => ended = true;
            var pages = TestReports.Render(r);
            Assert.True(ended);
            Assert.Single(pages);
            Assert.Equal(GroupedTexts().Take(pages[0].Count), pages[0]);
            Assert.DoesNotContain("r60", pages[0]);
            cancel = false;
            Assert.Equal(GroupedTexts(), TestReports.RenderTexts(r));
        }

        [Fact]
        public void NotPaginated_GivesOnePageWithEveryRecord()
        {
            var r = Grouped();
            r.Paginated = false;
            var pages = TestReports.Render(r);
            Assert.Single(pages);
            Assert.Equal(GroupedTexts(), pages[0]);
            // One flow page as tall as its 66 sections, without margins.
            C1Page page = r.GetLoadedPage(0);
            Assert.Equal(66 * 300, page.FullHeight);
            Assert.Equal((0d, 0d), (Fragments(page)["GH g0"].GetPageBounds().X, Fragments(page)["GH g0"].GetPageBounds().Y));
        }

        [Fact]
        public void MaxPages_StopsAfterThatManyPages()
        {
            var r = Grouped();
            var all = TestReports.Render(r);
            Assert.Equal(2, all.Count);
            r.MaxPages = 1;
            var pages = TestReports.Render(r);
            Assert.Single(pages);
            Assert.Equal(all[0], pages[0]);
        }

        [Fact]
        public void RecordsPerPage_StartsANewPageEveryNRecords()
        {
            var r = SixtyReport();
            r.RecordsPerPage = 25;
            var pages = TestReports.Render(r);
            Assert.Equal(3, pages.Count);
            Assert.Equal(new[] { 25, 25, 10 }, pages.Select(p => p.Count(t => t != "r")));
            Assert.Equal(Enumerable.Range(1, 60).Select(n => "r" + n), pages.SelectMany(p => p).Where(t => t != "r"));
        }

        // Which pages get the page header and footer: page 1 holds the report header, page 2 the report footer
        // (which forces a break before itself).
        [Theory]
        [InlineData(HdrFtrEnum.AllPages, true, true)]
        [InlineData(HdrFtrEnum.NotWithReportHdr, false, true)]
        [InlineData(HdrFtrEnum.NotWithReportFtr, true, false)]
        [InlineData(HdrFtrEnum.NotWithReportHdrFtr, false, false)]
        public void PageHeaderAndFooter_FollowHdrFtrRule(HdrFtrEnum rule, bool onFirst, bool onLast)
        {
            var r = TestReports.New();
            r.DataSource.Recordset = TestReports.People();
            TestReports.AddText(r, SectionTypeEnum.Detail, "Name");
            Show(r, r.Sections.Header, "\"RH\"");
            Show(r, r.Sections.Footer, "\"RF\"");
            r.Sections.Footer.ForcePageBreak = ForcePageBreakEnum.Before;
            Show(r, r.Sections.PageHeader, "\"PH \" & Page");
            Show(r, r.Sections.PageFooter, "\"PF \" & Page");
            r.Layout.PageHeader = rule;
            r.Layout.PageFooter = rule;
            var pages = TestReports.Render(r);
            Assert.Equal(2, pages.Count);
            Assert.Equal(new[] { onFirst, onFirst }, new[] { pages[0].Contains("PH 1"), pages[0].Contains("PF 1") });
            Assert.Equal(new[] { onLast, onLast }, new[] { pages[1].Contains("PH 2"), pages[1].Contains("PF 2") });
            Assert.Contains("RH", pages[0]);
            Assert.Contains("RF", pages[1]);
        }

        // Without KeepTogether group g1 runs from page 1 onto page 2; KeepWholeGroup moves each group that
        // does not fit to a new page.
        [Fact]
        public void Group_KeepWholeGroup_MovesAGroupThatDoesNotFit()
        {
            var r = Grouped();
            var split = TestReports.Render(r);
            Assert.Equal(new[] { "GF g1", "GH g2" }, split[1].Take(2));
            r.Groups[0].KeepTogether = KeepTogetherEnum.KeepWholeGroup;
            var kept = TestReports.Render(r);
            Assert.Equal(3, kept.Count);
            for (int g = 0; g < 3; g++)
                Assert.Equal(GroupedTexts().Skip(22 * g).Take(22), kept[g]);
        }

        // A Repeat group header is printed again on top of a page the group continues on.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void GroupHeader_Repeat_IsPrintedAgainOnTheNextPage(bool repeat)
        {
            var r = Grouped();
            Show(r, r.Sections.Header, "\"RH\"");
            r.Groups[0].SectionHeader.Repeat = repeat;
            var pages = TestReports.Render(r);
            Assert.Equal(2, pages.Count);
            string last = pages[0].Last();
            Assert.Matches("^r(2[1-9]|3[0-9])$", last);
            string next = "r" + (int.Parse(last.Substring(1)) + 1);
            var expected = repeat ? new[] { "GH g1", next } : new[] { next };
            Assert.Equal(expected, pages[1].Take(expected.Length));
            Assert.Equal(repeat ? 2 : 1, pages.SelectMany(p => p).Count(t => t == "GH g1"));
        }
    }
}
