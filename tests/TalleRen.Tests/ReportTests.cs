/*
 * Exercises FlexReport construction, the report's font list and the bundled example end to end.
 * The last test reads the CSV file that the example exports, then deletes it.
 */
using System;
using System.IO;
using TalleRen;
using Xunit;

namespace TalleRen.Tests
{
    public class ReportTests
    {
        [Fact]
        public void LicenceCheckRefusesTheReport()
        {
            // The parameterless constructor refuses to build a report; every other test builds one
            // through the constructor that takes a string.
            var ex = Assert.Throws<UnauthorizedAccessException>(() => new FlexReport());
            Assert.Contains("license key is invalid or missing", ex.Message);
        }

        // Setting the report font to a font of its list moves that entry to the front; a font of the same name and
        // style finds the entry of that style, so no copy is added.
        [Fact]
        public void ReportFontTakesTheListedEntryOfItsStyle()
        {
            var r = new FlexReport("tests");
            r.Fonts.Add(new FontData(new C1.Util.Font("Arial", 10), FontEmbedType.None));
            r.Fonts.Add(new FontData(new C1.Util.Font("Arial", 10, C1.Util.FontStyle.Bold), FontEmbedType.None));
            r.Fonts.Add(new FontData(new C1.Util.Font("Courier New", 10), FontEmbedType.None));

            // Index 2 is Courier New, the third of the three entries added above.
            r.Font = r.Fonts[2];
            Assert.Equal("Courier New", r.Font.Font.Name);
            r.Font = new FontHolder(new C1.Util.Font("Arial", 12, C1.Util.FontStyle.Bold));
            // The count stays at 3 although the assigned font is 12 points and the listed bold
            // Arial is 10.
            Assert.Equal((3, "Arial", true), (r.Fonts.Count, r.Font.Font.Name, r.Font.Font.Bold));
        }

        [Fact]
        public void ExampleLoadsRendersAndExports()
        {
            string file = Path.Combine(Path.GetTempPath(), "talleren-example-" + Guid.NewGuid().ToString("N"));
            string exported = Example.Run(new FlexReport("tests"), AppContext.BaseDirectory, file);
            try
            {
                // Example.Run returns the path it actually exported to, and that path, not the
                // name passed in, is read here and removed afterwards.
                string csv = File.ReadAllText(exported);
                Assert.Contains("Category: Beverages", csv);
                Assert.Contains("3 products, total 2051.00", csv);
                Assert.Contains("Page 1 of 1", csv);
            }
            finally
            {
                File.Delete(exported);
            }
        }
    }
}
