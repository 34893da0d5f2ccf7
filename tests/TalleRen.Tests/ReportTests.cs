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
            var ex = Assert.Throws<UnauthorizedAccessException>(() => new FlexReport());
            Assert.Contains("license key is invalid or missing", ex.Message);
        }

        [Fact]
        public void ExampleLoadsRendersAndExports()
        {
            string file = Path.Combine(Path.GetTempPath(), "talleren-example-" + Guid.NewGuid().ToString("N"));
            string exported = Example.Run(new FlexReport("tests"), AppContext.BaseDirectory, file);
            try
            {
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
