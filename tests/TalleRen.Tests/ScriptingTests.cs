/*
 * Drives the report's expression and script engine through FlexReport: Evaluate and Execute on a
 * bare report from TestReports.New, and rendered reports whose field expressions and event scripts
 * read records, groups and pages. A variable that Execute sets stays on the report, where a later
 * Evaluate can read it. Scripts reach a caller's list through the GetScriptObject event under the
 * name Sink, so a test can see which scripts ran and in what order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TalleRen;
using Xunit;

namespace TalleRen.Tests
{
    /// <summary>Expressions and scripts: FlexReport.Evaluate/Execute/ParseExpression and the scripts a rendered report runs.</summary>
    public class ScriptingTests
    {
        /// <summary>
        /// Converting with the invariant culture gives the same text on any machine, so a double
        /// prints with a dot and a true comparison prints as "-1".
        /// </summary>
        static string Eval(FlexReport r, string expression)
        {
            return Convert.ToString(r.Evaluate(expression), CultureInfo.InvariantCulture);
        }

        // One row a job: arithmetic, concatenation, and a built-in function of each family.
        [Theory]
        [InlineData("1+2*3", "7")]
        [InlineData("\"a\" & 5", "a5")]
        [InlineData("Mid(\"abcdef\", 2, 3)", "bcd")]
        [InlineData("DateDiff(\"d\", #1/1/2020#, DateSerial(2020, 3, 1))", "60")]
        [InlineData("Sqr(16) + Abs(-2)", "6")]
        [InlineData("CInt(\"42\") + 1", "43")]
        [InlineData("Format(DateSerial(2021, 3, 4), \"yyyy-MM-dd\")", "2021-03-04")]
        [InlineData("IIf(2 > 1, \"big\", \"small\")", "big")]
        public void Evaluate_GivesValue(string expression, string expected)
        {
            // Each row gets a fresh report, so no variable carries over between rows. Worked:
            // DateDiff counts the 31 days of January and the 29 days of February in leap year
            // 2020, which gives 60. Mid counts from 1, so length 3 from position 2 of "abcdef" is
            // "bcd".
            Assert.Equal(expected, Eval(TestReports.New(), expression));
        }

        // The rules the operators rest on, each a separate branch of the engine.
        [Theory]
        [InlineData("1 < 2", "-1")]                              // comparisons give -1/0, not bool
        [InlineData("\"b\" = \"a\"", "0")]                       // non-numeric sides go through Compare
        [InlineData("(1 < 2) And 6", "6")]                       // And is bitwise on integers
        [InlineData("-2 ^ 2", "-4")]                             // ^ binds tighter than unary minus
        [InlineData("7 \\ 2 + 7 Mod 3", "4")]                    // integer division and Mod
        [InlineData("\"1\" + 2", "3")]                           // + adds when both sides are numbers
        [InlineData("\"a\" + 2", "a2")]                          // ... and concatenates otherwise
        [InlineData("&H1F", "31")]                               // hex literal
        [InlineData("\"Ann\" Like \"A%\"", "True")]              // Like takes % as its wildcard
        [InlineData("2 In (1, 2, 3)", "True")]
        [InlineData("IIf(1 < 2, \"ok\", CInt(\"abc\"))", "ok")] // only the chosen argument is evaluated
        public void Evaluate_FollowsOperatorRules(string expression, string expected)
        {
            // Worked: (1 < 2) is -1, which has every bit set, so And 6 leaves 6. -2 ^ 2 is -(2 ^
            // 2), which is -4. 7 \ 2 is 3 and 7 Mod 3 is 1, which adds to 4. &H1F is 16 + 15,
            // which is 31.
            Assert.Equal(expected, Eval(TestReports.New(), expression));
        }

        [Fact]
        public void Evaluate_ReturnsTextOfFailingExpression()
        {
            var r = TestReports.New();
            // A failing evaluation does not throw here; Evaluate returns the expression's own text
            // instead of a value.
            Assert.Equal("CInt(\"abc\")", r.Evaluate("CInt(\"abc\")"));
        }

        /// <summary>
        /// Supplies the single caller name k. GetObjectByName answers 21 for any name it is given,
        /// so it is IsDefined that limits the caller to k.
        /// </summary>
        sealed class CallerNames : TalleRen.ScriptEngine.IReportScriptContext
        {
            public bool IsDefined(string name) { return name == "k"; }
            public object GetObjectByName(string name) { return 21; }
        }

        [Fact]
        public void EvaluateAndExecute_WithCallerContext_SeeCallerAndReportNames()
        {
            var r = TestReports.New();
            r.Execute("j = 1");
            // Worked: k comes from the caller as 21 and j comes from the report as 1, so 21 * 2 +
            // 1 is 43. Had the caller also answered for j, the result would be 63.
            Assert.Equal("43", Convert.ToString(r.Evaluate("k * 2 + j", new CallerNames()), CultureInfo.InvariantCulture));
            r.Execute("m = k + j", new CallerNames());
            // m = 21 + 1 was stored on the report, so a later Evaluate finds it without the caller
            // context.
            Assert.Equal("22", Eval(r, "m"));
        }

        [Fact]
        public void ScriptObjectMethod_TakesANullArgument()
        {
            var r = TestReports.New();
            var log = new List<object> { "x" };
            r.GetScriptObject += (s, e) => { if (e.Name == "Sink") e.Object = log; };
            // The engine resolves Sink through GetScriptObject to the list and calls its Add
            // method. The list starts with "x", so the assert shows that the null Tag was appended
            // rather than put in place of the existing entry.
            r.Execute("Sink.Add(Report.Tag)");
            Assert.Equal(new object[] { "x", null }, log);
        }

        [Fact]
        public void ValueToString_WritesInTheReportCulture()
        {
            var r = TestReports.New();
            r.Culture = new CultureInfo("de-DE");
            // de-DE writes a comma as its decimal separator, so 1.5 becomes "1,5".
            Assert.Equal("1,5", r.ValueToString(1.5));
            Assert.Equal("", r.ValueToString(null));
        }

        [Fact]
        public void GlobalScripts_ListTheirSubsAndFunctions()
        {
            var r = TestReports.New();
            r.GlobalScripts = "Sub S1()\r\nx = 1\r\nEnd Sub\r\nFunction F1(a)\r\nF1 = a\r\nEnd Function\r\nSub S2(b)\r\nEnd Sub";
            // Subs are listed in the order they appear; S2 counts even though its body is empty
            // and it takes a parameter.
            Assert.Equal(new[] { "S1", "S2" }, r.GetGlobalSubs());
            Assert.Equal(new[] { "F1" }, r.GetGlobalFunctions());
            // a global script parsed again adds its definitions
            Assert.Null(r.ParseStatement("Function G()\r\nG = 1\r\nEnd Function", FlexReport.c_ScriptNameGlobalScripts, true));
            // ParseStatement returns null on success, as ParseExpression does for "1+2". G joins
            // F1 rather than replacing the functions already defined.
            Assert.Equal(new[] { "F1", "G" }, r.GetGlobalFunctions());
        }

        [Fact]
        public void ParseExpression_ReportsSyntaxErrorWithPosition()
        {
            var r = TestReports.New();
            Assert.Null(r.ParseExpression("1+2"));
            // Columns count from 1. The '*' sits at index 4 of "1 + * 2", so column 5; in the
            // script it sits at index 8 of the second line, so column 9.
            Assert.EndsWith("(near '*' at line 1, column 5)", r.ParseExpression("1 + * 2").Message);
            // lines count in a script
            Assert.EndsWith("(near '*' at line 2, column 9)", r.ParseStatement("x = 1\r\ny = 2 + * 3").Message);
        }

        // Statements through Execute; the script leaves its result in a variable read back by Evaluate.
        [Theory]
        [InlineData("s = 0\r\nFor i = 1 To 10 Step 3\r\ns = s + i\r\nNext", "s", "22")]
        [InlineData("t = \"\"\r\nFor j = 3 To 1 Step -1\r\nt = t & j\r\nNext j", "t", "321")]
        [InlineData("k = 0\r\nWhile k < 5\r\nk = k + 2\r\nWend", "k", "6")]
        [InlineData("v = 25\r\nIf v > 100 Then\r\nr = \"a\"\r\nElseIf v > 20 Then\r\nr = \"b\"\r\nElse\r\nr = \"c\"\r\nEnd If", "r", "b")]
        [InlineData("v = 5\r\nIf v > 100 Then\r\nr = \"a\"\r\nElseIf v > 20 Then\r\nr = \"b\"\r\nElse\r\nr = \"c\"\r\nEnd If", "r", "c")]
        [InlineData("[my total] = 5", "[my total] * 2", "10")]
        public void Execute_RunsStatements(string script, string expression, string expected)
        {
            var r = TestReports.New();
            r.Execute(script);
            // Worked: the For loop visits 1, 4, 7 and 10, summing to 22. The While loop stops once
            // k reaches 6. v = 25 fails the first If and passes the ElseIf, giving b, while v = 5
            // falls through to Else. Brackets let a variable name contain a space.
            Assert.Equal(expected, Eval(r, expression));
        }

        // A constant set over an expression, then the same expression again: the field evaluates it again.
        [Fact]
        public void ExpressionSetAgainAfterAConstant_IsEvaluated()
        {
            var r = TestReports.New();
            r.DataSource.Recordset = TestReports.People();
            var f = TestReports.AddText(r, SectionTypeEnum.Detail, "Name");
            // The constant set first must not stick once the expression is assigned; if it did,
            // all five records would print x.
            f.Text.Value = "x";
            f.Text.Expression = "Name";
            Assert.Equal("Ann|Bob|Cid|Dan|Eve", string.Join("|", TestReports.RenderTexts(r)));
        }

        [Fact]
        public void GlobalFunction_IsCalledFromFieldExpression()
        {
            var r = TestReports.New();
            r.DataSource.Recordset = TestReports.People();
            r.GlobalScripts = "Function Twice(a)\r\nTwice = a * 2\r\nEnd Function";
            TestReports.AddText(r, SectionTypeEnum.Detail, "Name & \"=\" & Twice(Age)");
            var texts = TestReports.RenderTexts(r);
            // Twice receives each record's Age, so Ann's 31 gives 62 and Dan's 19 gives 38.
            Assert.Contains("Ann=62", texts);
            Assert.Contains("Dan=38", texts);
        }

        [Fact]
        public void AggregatesAndGroupFunctions_MatchGroupRecords()
        {
            var r = TestReports.New();
            r.DataSource.Recordset = TestReports.People();
            var g = TestReports.AddGroup(r, "ByCity", "City", SortEnum.Ascending);
            g.SectionFooter.Visible = true;
            g.SectionFooter.Height = 300;
            TestReports.AddText(r, g.SectionFooter.Type, "City & \": \" & Sum(Age) & \"/\" & Count(Age) & \"/\" & Avg(Age) & \"/\" & Min(Age) & \"/\" & Max(Age)");
            // GroupValue gives the current City, and GroupRowCount takes the group's name to pick
            // the group it counts.
            TestReports.AddText(r, SectionTypeEnum.Detail, "GroupValue() & \" \" & GroupRow() & \"/\" & GroupRowCount(\"ByCity\") & \" \" & Name");
            r.Sections.Footer.Visible = true;
            r.Sections.Footer.Height = 300;
            // In the report footer the aggregates run over every record, not over one group.
            TestReports.AddText(r, SectionTypeEnum.Footer, "\"All: \" & Sum(Age) & \"/\" & Count(Age)");
            var texts = TestReports.RenderTexts(r);
            // Worked: Oslo's ages 31, 40 and 52 sum to 123 over 3 records, an average of 41.
            // Rome's 19 and 25 sum to 44, an average of 22. The footer adds both groups: 123 + 44
            // is 167, over 5 records.
            Assert.Contains("Oslo: 123/3/41/31/52", texts);
            Assert.Contains("Rome: 44/2/22/19/25", texts);
            Assert.Contains("Oslo 2/3 Cid", texts);
            Assert.Contains("Rome 2/2 Dan", texts);
            Assert.Contains("All: 167/5", texts);
        }

        // GroupPage counts the pages from the group's first one, GroupPages the pages the group spans.
        [Fact]
        public void GroupPageAndGroupPages_CountThePagesOfEachGroup()
        {
            var t = new System.Data.DataTable();
            t.Columns.Add("G");
            t.Columns.Add("N", typeof(int));
            // Rows 0 to 24 go to group A and rows 25 to 39 go to group B.
            for (int i = 0; i < 40; i++)
                t.Rows.Add(i < 25 ? "A" : "B", i);
            var r = TestReports.New();
            r.DataSource.Recordset = t;
            TestReports.AddGroup(r, "ByG", "G", SortEnum.Ascending);
            r.Sections.Detail.Height = 1000;
            TestReports.AddText(r, SectionTypeEnum.Detail, "G & \" \" & GroupPage & \"/\" & GroupPages & \" \" & Page");
            var texts = TestReports.RenderTexts(r).Select(s => s.Split(' ')).ToList();
            Assert.Equal(4, r.PageCount);
            Assert.Equal((25, 15), (texts.Count(s => s[0] == "A"), texts.Count(s => s[0] == "B")));
            Assert.All(texts.Where(s => s[0] == "A"), s => Assert.Equal(s[2] + "/3", s[1]));
            // Worked: A runs over pages 1 to 3, so its GroupPage equals Page and its GroupPages is
            // 3. B starts on page 3 and ends on page 4, so its GroupPage is Page - 2 and its
            // GroupPages is 2.
            Assert.All(texts.Where(s => s[0] == "B"), s => Assert.Equal((int.Parse(s[2]) - 2) + "/2", s[1]));
        }

        [Fact]
        public void PageAndPages_InPageFooter_NumberEveryPage()
        {
            var r = TestReports.New();
            r.DataSource.Recordset = TestReports.People();
            // The tall detail section makes the five records run over more than one page, which
            // the first assert checks.
            r.Sections.Detail.Height = 5000;
            TestReports.AddText(r, SectionTypeEnum.Detail, "Name & \" p\" & Page");
            r.Sections.PageFooter.Visible = true;
            r.Sections.PageFooter.Height = 300;
            TestReports.AddText(r, SectionTypeEnum.PageFooter, "\"Page \" & Page & \" of \" & Pages");
            var pages = TestReports.Render(r);
            Assert.True(pages.Count > 1, "expected several pages, got " + pages.Count);
            // Each of the five records prints exactly once across all pages, including any record
            // that moved on to a later page.
            Assert.Equal(5, pages.Sum(p => p.Count(t => t.Contains(" p"))));
            for (int i = 0; i < pages.Count; i++)
            {
                Assert.Contains("Page " + (i + 1) + " of " + pages.Count, pages[i]);
                // a detail that moved on to the next page shows the page it stands on
                Assert.All(pages[i].Where(t => t.Contains(" p")), t => Assert.EndsWith(" p" + (i + 1), t));
            }
        }

        [Fact]
        public void OnFormat_HidesFieldForSomeRecords()
        {
            var r = TestReports.New();
            r.DataSource.Recordset = TestReports.People();
            TestReports.AddText(r, SectionTypeEnum.Detail, "Name");
            var age = TestReports.AddText(r, SectionTypeEnum.Detail, "\"age \" & Age", 300);
            r.Sections.Detail.Height = 600;
            // The script runs for each detail record and sets the age field's visibility from that
            // record's Age; it reaches the field by the name that AddText gave it.
            r.Sections.Detail.OnFormat = age.Name + ".Visible = Age > 30";
            var texts = TestReports.RenderTexts(r);
            Assert.Contains("Dan", texts);
            // Only ages above 30 stay visible: 31, 40 and 52. Dan's name still prints even though
            // his age line is hidden.
            Assert.Equal(new[] { "age 31", "age 40", "age 52" }, texts.Where(t => t.StartsWith("age ")).ToArray());
        }

        // The report's event scripts run at their points: OnOpen before the data, OnPage per page, a section's OnPrint per
        // print, OnClose at the end; OnNoData on a report without records. They write to an object the caller hands in.
        [Theory]
        [InlineData(true, "open;page;Ann;Bob;Cid;Dan;Eve;close")]
        [InlineData(false, "no data;page;close")]
        public void EventScripts_RunAtTheirPoints(bool hasData, string expected)
        {
            var r = TestReports.New();
            // DataTable.Clone copies the columns but not the rows, giving the same schema with no
            // records.
            r.DataSource.Recordset = hasData ? TestReports.People() : TestReports.People().Clone();
            var log = new List<string>();
            r.GetScriptObject += (s, e) => { if (e.Name == "Sink") e.Object = log; };
            r.OnOpen = "Sink.Add(\"open\")";
            r.OnPage = "Sink.Add(\"page\")";
            r.Sections.Detail.OnPrint = "Sink.Add(Name)";
            r.OnClose = "Sink.Add(\"close\")";
            // Clear wipes anything logged before OnNoData, so the no-data list starts at "no data"
            // whether or not OnOpen ran first.
            r.OnNoData = "Sink.Clear()\r\nSink.Add(\"no data\")";
            r.IgnoreScriptErrors = false;
            TestReports.AddText(r, SectionTypeEnum.Detail, "Name");
            r.Render();
            Assert.Equal(expected, string.Join(";", log));
        }

        // A runtime error in a section script goes to ReportError, fatal unless IgnoreScriptErrors.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ScriptError_RaisesReportError(bool ignoreScriptErrors)
        {
            var r = TestReports.New();
            r.DataSource.Recordset = TestReports.People();
            TestReports.AddText(r, SectionTypeEnum.Detail, "Name");
            r.IgnoreScriptErrors = ignoreScriptErrors;
            // CInt fails on every name (Ann, Bob, Cid, Dan, Eve), so each detail record raises a
            // runtime error.
            r.Sections.Detail.OnFormat = "x = CInt(Name)";
            // the OnError script runs for each error the handler has handled
            var onError = new List<string>();
            r.GetScriptObject += (s, e) => { if (e.Name == "Sink") e.Object = onError; };
            r.OnError = "Sink.Add(\"error\")";
            var errors = new List<ReportErrorEventArgs>();
            // Handled is recorded as it arrives, before the handler sets it; it is already true
            // exactly when IgnoreScriptErrors is on.
            var handledOnArrival = new List<bool>();
            // Setting Handled lets rendering go on in both cases. Each handled error then runs
            // OnError once, which is why the two counts match.
            r.ReportError += (s, e) => { errors.Add(e); handledOnArrival.Add(e.Handled); e.Handled = true; };
            TestReports.Render(r);
            Assert.NotEmpty(errors);
            Assert.Contains("OnFormat", errors[0].Exception.Message);
            Assert.All(handledOnArrival, h => Assert.Equal(ignoreScriptErrors, h));
            Assert.Equal(errors.Count, onError.Count);
        }

        [Fact]
        public void ScriptError_WithoutHandler_StopsRenderingWhenNotIgnored()
        {
            var r = TestReports.New();
            r.DataSource.Recordset = TestReports.People();
            r.IgnoreScriptErrors = false;
            r.Sections.Detail.OnFormat = "x = CInt(Name)";
            // With no ReportError handler nothing marks the error as handled, so Render throws,
            // and its message names the OnFormat script.
            var ex = Assert.ThrowsAny<Exception>(() => r.Render());
            Assert.Contains("OnFormat", ex.Message);
        }
    }
}
