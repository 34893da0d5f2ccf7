/*
 * Checks what a rendered report hands to outside consumers: files written through its export
 * providers, an SVG image of a page, hyperlinks and bookmarks, the document outline, and actions
 * that render again. CityPages builds the shared report of two pages, one per city, and Page1 and
 * Page2 hold the texts expected on each. Export writes to a temporary file and reads back the page
 * and text of each row. FindText finds a fragment by its text on the loaded pages, so a test can
 * reach its hyperlink and bounds once the report has been rendered.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using C1.Document;
using C1.Document.Export;
using C1.Interop;
using TalleRen;
using Xunit;

namespace TalleRen.Tests
{
    /// <summary>Export through the providers, a page as SVG, links, bookmarks, the outline and document actions.</summary>
    public class ExportTests
    {
        /// <summary>The people grouped by city, each city on its own page: "City Oslo", Ann, Cid, Eve | "City Rome", Bob, Dan.</summary>
        static FlexReport CityPages()
        {
            var r = TestReports.New();
            TestReports.AddText(r, SectionTypeEnum.Detail, "Name");
            r.DataSource.Recordset = TestReports.People();
            var g = TestReports.AddGroup(r, "ByCity", "City", SortEnum.Ascending);
            g.SectionHeader.Visible = true;
            g.SectionHeader.Height = 300;
            g.SectionFooter.Visible = true;
            g.SectionFooter.Height = 300;
            // A page break after each city footer puts Oslo on page 1 and Rome on page 2.
            g.SectionFooter.ForcePageBreak = ForcePageBreakEnum.After;
            TestReports.AddText(r, g.SectionHeader.Type, "\"City \" & City");
            return r;
        }

        /// <summary>
        /// Header first, then the details in source order within the city.
        /// </summary>
        static readonly string[] Page1 = { "City Oslo", "Ann", "Cid", "Eve" };
        static readonly string[] Page2 = { "City Rome", "Bob", "Dan" };

        /// <summary>Exports through the provider to a temporary file; returns the "page|text" of each row the file lists.</summary>
        static List<string> Export(FlexReport r, ExportProvider provider, Action<ExportFilter> setup = null)
        {
            // Each call takes a new filter from the provider, and its DefaultExtension names the
            // temporary file.
            ExportFilter filter = provider.NewExporter();
            filter.FileName = Path.Combine(Path.GetTempPath(), "talleren-export-" + Guid.NewGuid().ToString("N") + "." + filter.DefaultExtension);
            // The setup runs after FileName is set, so it sees that name and may change other
            // settings before rendering.
            setup?.Invoke(filter);
            try
            {
                r.RenderToFilter(filter);
                // Page,Kind,X,Y,Width,Height,Text (the texts here hold no commas)
                return File.ReadAllLines(filter.FileName).Skip(1).Select(l => l.Split(',')).Select(c => c[0] + "|" + c[6]).ToList();
            }
            finally
            {
                // The file is deleted even when rendering or reading throws; File.Delete does
                // nothing if the file was never written.
                File.Delete(filter.FileName);
            }
        }

        /// <summary>The first fragment of the rendered pages whose text is <paramref name="text"/>, with its page index.</summary>
        static (RenderFragment fragment, int page) FindText(FlexReport r, string text)
        {
            // Pages are scanned in order and fragments in the order GetAllFragments gives them, so
            // the earliest match wins.
            for (int i = 0; i < r.PageCount; i++)
                foreach (RenderFragment f in r.GetLoadedPage(i).GetAllFragments())
                    if (f.GetText() == text)
                        return (f, i);
            // Failing with the text sought shows which fragment the rendered pages lacked.
            throw new Xunit.Sdk.XunitException("no fragment shows " + text);
        }

        // Paginated filters read the paginated pages (rendered again when the report was not rendered yet);
        // the others (CSV) lay the report out as one flow, one page.
        [Theory]
        [InlineData("HTML", true)]
        [InlineData("HTML", false)]
        [InlineData("CSV", true)]
        public void ExportWritesEveryPagesText(string format, bool renderFirst)
        {
            var r = CityPages();
            // Without this render the export itself has to lay the report out.
            if (renderFirst)
                r.Render();
            var provider = r.SupportedExportProviders.Single(p => p.FormatName == format);
            // CSV puts every row on page 1, while HTML keeps Rome on page 2.
            string second = format == "CSV" ? "1|" : "2|";
            Assert.Equal(Page1.Select(t => "1|" + t).Concat(Page2.Select(t => second + t)), Export(r, provider));
        }

        [Fact]
        public void PageImageSvgHoldsThePageTexts()
        {
            var r = CityPages();
            r.Render();
            // Page indexes start at 0, so index 1 is the Rome page.
            XDocument svg = XDocument.Parse(r.GetPageImageSvg(1).GetXml());
            XNamespace ns = "http://www.w3.org/2000/svg";
            // Both sides are sorted, so only the set of texts is compared and not their order in
            // the SVG.
            Assert.Equal(Page2.OrderBy(t => t), svg.Descendants(ns + "text").Select(t => t.Value).OrderBy(t => t));
            // Index 2 is past the last of the two pages and gives null.
            Assert.Null(r.GetPageImageSvg(2));
        }

        // Each detail links to its own city's header: the link's bookmark is worked out anew for every record.
        [Fact]
        public void BookmarkLinkResolvesToThePageOfItsTarget()
        {
            var r = CityPages();
            // The group header is the only field outside the detail section.
            var header = r.Fields.Cast<FieldBase>().Single(f => f.Section != SectionTypeEnum.Detail);
            // The bookmark is an expression, so each city header gets its own: "to Oslo", "to
            // Rome".
            header.Bookmark = "=\"to \" & City";
            var detail = r.Fields.Cast<FieldBase>().Single(f => f.Section == SectionTypeEnum.Detail);
            detail.Hyperlink.LinkTarget = new ReportLinkTargetBookmark { Bookmark = "=\"to \" & City" };
            r.Render();

            // Ann on page 0 must lead to "City Oslo", and Bob on page 1 to "City Rome".
            foreach (var (name, page, target) in new[] { ("Ann", 0, "City Oslo"), ("Bob", 1, "City Rome") })
            {
                C1Hyperlink h = FindText(r, name).fragment.RenderObject.Hyperlink;
                C1BookmarkPosition pos = r.GetLinkTargetPosition(h.LinkTarget);
                Assert.Equal(page, pos.PageIndex);
                Assert.Equal(FindText(r, target).fragment.GetPageBounds(), pos.Bounds);
            }
            // No header evaluates to "to Paris", so the position is null.
            Assert.Null(r.GetLinkTargetPosition(new C1LinkTarget(null, "to Paris")));
        }

        [Fact]
        public void UrlLinkIsWorkedOutForEachRecord()
        {
            var r = CityPages();
            var detail = r.Fields.Cast<FieldBase>().Single(f => f.Section == SectionTypeEnum.Detail);
            // The address is evaluated per record and ends up as the FileName of a
            // C1LinkTargetFile: the base address followed by the name.
            detail.Hyperlink.LinkTarget = new ReportLinkTargetUrl("=\"https://example.com/\" & Name");
            r.Render();
            foreach (var name in new[] { "Ann", "Dan" })
                Assert.Equal("https://example.com/" + name,
                    Assert.IsType<C1LinkTargetFile>(FindText(r, name).fragment.RenderObject.Hyperlink.LinkTarget).FileName);
        }

        [Fact]
        public void GroupOutlineHasOneEntryPerGroupLeadingToItsPage()
        {
            var r = CityPages();
            // The group label makes one top-level entry per city; the detail label adds one child
            // per record.
            r.Groups[0].OutlineLabel = "=City";
            r.Sections.Detail.OutlineLabel = "=Name";
            r.Render();
            var nodes = r.Document.Outlines;
            Assert.Equal(new[] { "Oslo", "Rome" }, nodes.Select(n => n.Caption));
            // Each city entry resolves to its own page: Oslo 0, Rome 1.
            Assert.Equal(new[] { 0, 1 }, nodes.Select(n => r.GetLinkTargetPosition(n.LinkTarget).PageIndex));
            Assert.Equal(new[] { "Bob", "Dan" }, nodes[1].Children.Select(n => n.Caption));
        }

        // The link names another report, or only parameter values (the same report rendered again with them).
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void DrillThroughRendersTheTargetReportWithItsParameter(bool otherReport)
        {
            var target = TestReports.New();
            target.ReportName = "Target";
            // Left at its default, P would print "P is none"; "P is chosen" proves the link's
            // value was used.
            target.Parameters.Add(new ReportParameter { Name = "P", DataType = ParameterType.String, Value = "none" });
            TestReports.AddText(target, SectionTypeEnum.Detail, "\"P is \" & P");

            // When false, the link sits in the target report itself and the bookmark names no
            // report, so only P's value changes.
            var r = otherReport ? TestReports.New() : target;
            // Placed 300 twips down within a 600-twip detail, so "Drill" does not overlap the
            // parameter text at the top.
            var link = TestReports.AddText(r, SectionTypeEnum.Detail, "\"Drill\"", 300);
            r.Sections.Detail.Height = 600;
            var bookmark = new ReportLinkTargetBookmark { Report = otherReport ? target : null };
            var pv = new ReportParameterValue { Name = "P" };
            // The value is an expression evaluated when the link is built, giving "chosen".
            pv.Value.Expression = "\"chosen\"";
            bookmark.ParameterValues.Add(pv);
            link.Hyperlink.LinkTarget = bookmark;
            r.Render();

            var action = ((C1LinkTarget)FindText(r, "Drill").fragment.RenderObject.Hyperlink.LinkTarget).Action;
            Assert.IsType<RenderReportAction>(action);
            // The action renders the target into r, so both cases end with r named "Target".
            r.ExecuteAction(action);
            Assert.Equal("Target", r.ReportName);
            Assert.Equal("P is chosen", TestReports.PageTexts(r.GetLoadedPage(0))[0]);
        }

        [Fact]
        public void ScriptActionRunsItsScriptAndRendersAgain()
        {
            var r = TestReports.New();
            var link = TestReports.AddText(r, SectionTypeEnum.Detail, "\"Hide me\"");
            // The script hides the clicked field by its Name.
            link.Hyperlink.LinkTarget = new ReportLinkTargetScript { OnNavigate = link.Name + ".Visible = False" };
            TestReports.AddText(r, SectionTypeEnum.Detail, "\"Stay\"", 300);
            r.Sections.Detail.Height = 600;
            r.Render();
            Assert.Equal(new[] { "Hide me", "Stay" }, TestReports.PageTexts(r.GetLoadedPage(0)));

            var action = ((C1LinkTarget)FindText(r, "Hide me").fragment.RenderObject.Hyperlink.LinkTarget).Action;
            Assert.IsType<ExecuteScriptAction>(action);
            // Running the action runs the script and renders again, so only "Stay" is left on the
            // page.
            r.ExecuteAction(action);
            Assert.Equal(new[] { "Stay" }, TestReports.PageTexts(r.GetLoadedPage(0)));
        }
    }
}
