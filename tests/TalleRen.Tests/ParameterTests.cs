/*
 * Checks report parameters: values fed into SQL and expressions, validation against allowed values
 * from a manual list or a data source, a parameter whose allowed values depend on another, and the
 * null and blank rules. AddParameter takes the type from the value (an int gives Int, anything
 * else String; an array sets MultiValue) and adds the parameter to the report. Any invalid value
 * makes Render throw, and each such test compares the message with InvalidParameters.
 */
using System;
using System.Linq;
using C1.Document;
using TalleRen;
using Xunit;

namespace TalleRen.Tests
{
    public class ParameterTests
    {
        /// <summary>
        /// The exact text Render throws for any invalid or missing parameter value.
        /// </summary>
        const string InvalidParameters = "Values specified for report parameters are invalid, or values for some of the parameters are missing.";

        static string Texts(FlexReport r) => string.Join("|", TestReports.RenderTexts(r));

        static ReportParameter AddParameter(FlexReport r, string name, object value)
        {
            var p = new ReportParameter
            {
                Name = name,
                DataType = value is int ? ParameterType.Int : ParameterType.String,
                MultiValue = value is Array,
                Value = value,
            };
            r.Parameters.Add(p);
            return p;
        }

        [Theory]
        [InlineData("select Name from People where Age >= P order by Age", false, 30, "Ann|Cid|Eve")]
        [InlineData("select Name from People where City in (P) order by Name", false, new[] { "Rome", "Paris" }, "Bob|Dan")]
        [InlineData("select Name from People where City = [P] order by Name", true, "Oslo", "Ann|Cid|Eve")]
        public void ParameterValueNarrowsTheSqlQuery(string sql, bool literal, object value, string expected)
        {
            using var files = new DataTests.DataFiles();
            var r = files.Report("Data Source={db}", sql);
            AddParameter(r, "P", value);
            if (literal)
            {
                // In literal mode the value is put into the SQL text itself, and enclosing it lets
                // the string Oslo compare as a value.
                r.DataSource.ParameterPassingMode = ParameterPassingMode.Literal;
                r.DataSource.EncloseParameterValues = true;
            }
            Assert.Equal(expected, Texts(r));
        }

        [Fact]
        public void ParameterNameInAnExpressionGivesItsValue()
        {
            var r = TestReports.New();
            // With MinAge 30, Bob 25 and Dan 19 print "-".
            TestReports.AddText(r, SectionTypeEnum.Detail, "Iif(Age >= MinAge, Name, \"-\")");
            r.DataSource.Recordset = TestReports.People();
            AddParameter(r, "MinAge", 30);
            Assert.Equal("Ann|-|Cid|-|Eve", Texts(r));
        }

        [Fact]
        public void ValueOutsideAllowedValuesFromADataSourceStopsTheRender()
        {
            using var files = new DataTests.DataFiles();
            var r = files.Report("Data Source={db}", "select Name from People where City = CityP order by Name");
            // A second source over the same database gives the allowed cities: Oslo and Rome.
            r.DataSources.Add(new DataSource { Name = "Cities", ConnectionString = "Data Source=" + files.Db, RecordSource = "select distinct City from People" });
            var p = AddParameter(r, "CityP", "Rome");
            p.AllowedValuesDefinition.Binding.DataSourceName = "Cities";
            p.AllowedValuesDefinition.Binding.ValueExpression = "City";
            p.AllowedValuesDefinition.Binding.LabelExpression = "\"in \" & City";
            Assert.Equal("Bob|Dan", Texts(r));
            // The label expression turns the chosen value Rome into "in Rome".
            Assert.Equal("in Rome", p.DisplayText);

            p.Value = "Paris";
            // ThrowsAny accepts any exception type; only the message is checked.
            var e = Assert.ThrowsAny<Exception>(() => r.Render());
            Assert.Equal(InvalidParameters, e.Message);
        }

        [Fact]
        public void ValueOutsideAManualListOfAllowedValuesStopsTheRender()
        {
            var r = TestReports.New();
            TestReports.AddText(r, SectionTypeEnum.Detail, "\"P=\" & P");
            var p = AddParameter(r, "P", "b");
            p.AllowedValuesDefinition.Values.Add(new ReportLabeledValue("a", "Label A"));
            p.AllowedValuesDefinition.Values.Add(new ReportLabeledValue("b", "Label B"));
            Assert.Equal("P=b", Texts(r));
            Assert.Equal("Label B", p.DisplayText);

            // "c" is not among "a" and "b", so Render refuses.
            p.Value = "c";
            Assert.Equal(InvalidParameters, Assert.ThrowsAny<Exception>(() => r.Render()).Message);
        }

        // B's allowed values come from a data source filtered by parameter A: they follow A's value, and are
        // empty while A itself is not valid.
        [Fact]
        public void AllowedValuesFollowTheParameterTheyDependOn()
        {
            var r = TestReports.New();
            TestReports.AddText(r, SectionTypeEnum.Detail, "\"B=\" & B");
            // B is added before A, although B's allowed values depend on A.
            var b = AddParameter(r, "B", 20);
            var a = AddParameter(r, "A", 2);
            var values = new System.Data.DataTable();
            values.Columns.Add("V", typeof(int));
            values.Columns.Add("K", typeof(int));
            values.Rows.Add(10, 1);
            values.Rows.Add(20, 2);
            values.Rows.Add(11, 1);
            // Filter K = A: A = 2 allows only 20, and A = 1 allows 10 and 11.
            r.DataSources.Add(new DataSource { Name = "Values", Recordset = values, Filter = "K = A", FilterSyntax = FilterExpressionSyntax.VBScript });
            b.AllowedValuesDefinition.Binding.DataSourceName = "Values";
            b.AllowedValuesDefinition.Binding.ValueExpression = "V";
            b.AllowedValuesDefinition.Binding.LabelExpression = "\"v\" & V";
            Assert.Equal("B=20", Texts(r));

            a.Value = 1;
            Assert.Equal(InvalidParameters, Assert.ThrowsAny<Exception>(() => r.Render()).Message);
            // After the failed render, B's allowed values already reflect A = 1.
            Assert.Equal(new object[] { 10, 11 }, b.AllowedValues.Select(v => v.Value));
            // A null A is itself invalid, since Nullable was never set, so B's list becomes empty.
            a.Value = null;
            Assert.Equal(InvalidParameters, Assert.ThrowsAny<Exception>(() => r.Render()).Message);
            Assert.Empty(b.AllowedValues);
        }

        // A null value needs Nullable, a blank one AllowBlank.
        [Theory]
        [InlineData(null, false)]
        [InlineData(null, true)]
        [InlineData("", false)]
        [InlineData("", true)]
        public void NullOrBlankValueStopsTheRenderUnlessAllowed(string value, bool allowed)
        {
            var r = TestReports.New();
            TestReports.AddText(r, SectionTypeEnum.Detail, "Name");
            r.DataSource.Recordset = TestReports.People();
            var p = AddParameter(r, "P", "x");
            // Only the flag for the case under test is set; the other keeps its default.
            if (value == null)
                p.Nullable = allowed;
            else
                p.AllowBlank = allowed;
            p.Value = value;
            if (allowed)
                Assert.Equal("Ann|Bob|Cid|Dan|Eve", Texts(r));
            else
                Assert.Equal(InvalidParameters, Assert.ThrowsAny<Exception>(() => r.Render()).Message);
        }
    }
}
