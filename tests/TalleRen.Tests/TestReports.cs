using System.Collections.Generic;
using System.Data;
using System.Linq;
using C1.Document;
using C1.Interop;
using TalleRen;

// Reports share their loaded definitions through static state, so the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace TalleRen.Tests
{
    /// <summary>Reports built in code for the tests; every report starts behind the licence check.</summary>
    static class TestReports
    {
        /// <summary>A report with a visible detail section of 300 twips and no fields.</summary>
        public static FlexReport New()
        {
            var r = new FlexReport("tests");
            r.Sections.Detail.Visible = true;
            r.Sections.Detail.Height = 300;
            return r;
        }

        /// <summary>Adds a group with its header and footer sections, through the collection's ICollection Add.</summary>
        public static Group AddGroup(FlexReport r, string name, string groupBy, SortEnum sort)
        {
            var g = new Group { Name = name, GroupBy = groupBy, Sort = sort };
            ((ICollection<Group>)r.Groups).Add(g);
            return g;
        }

        /// <summary>Adds a text field showing <paramref name="expression"/> to a section.</summary>
        public static TextField AddText(FlexReport r, SectionTypeEnum section, string expression, double top = 0)
        {
            var f = new TextField("f" + r.Fields.Count, null, 0, top, 5000, 300) { Section = section };
            f.Text.Expression = expression;
            r.Fields.Add(f);
            return f;
        }

        /// <summary>Five people: Name, Age, City.</summary>
        public static DataTable People()
        {
            var t = new DataTable("People");
            t.Columns.Add("Name");
            t.Columns.Add("Age", typeof(int));
            t.Columns.Add("City");
            t.Rows.Add("Ann", 31, "Oslo");
            t.Rows.Add("Bob", 25, "Rome");
            t.Rows.Add("Cid", 40, "Oslo");
            t.Rows.Add("Dan", 19, "Rome");
            t.Rows.Add("Eve", 52, "Oslo");
            return t;
        }

        /// <summary>Renders the report and returns the texts of each page, top to bottom.</summary>
        public static List<List<string>> Render(FlexReport r)
        {
            r.Render();
            var pages = new List<List<string>>();
            for (int i = 0; i < r.PageCount; i++)
                pages.Add(PageTexts(r.GetLoadedPage(i)));
            return pages;
        }

        /// <summary>The texts a page holds, top to bottom, then left to right.</summary>
        public static List<string> PageTexts(C1Page page)
        {
            var items = new List<KeyValuePair<Rect, string>>();
            foreach (RenderFragment f in page.GetAllFragments())
            {
                string t = f.GetText();
                if (!string.IsNullOrEmpty(t))
                    items.Add(new KeyValuePair<Rect, string>(f.GetPageBounds(), t));
            }
            return items.OrderBy(i => i.Key.Y).ThenBy(i => i.Key.X).Select(i => i.Value).ToList();
        }

        /// <summary>Renders the report and returns the texts of all pages in order.</summary>
        public static List<string> RenderTexts(FlexReport r)
        {
            var all = new List<string>();
            foreach (var p in Render(r))
                all.AddRange(p);
            return all;
        }
    }
}
