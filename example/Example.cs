using System;
using System.IO;
using System.Linq;
using C1.Document;
using C1.Document.Export;
using TalleRen;

// What a caller does: make a report, load its definition, render it, look at the pages and export them.
public static class Example
{
    public static void Main()
    {
        FlexReport report;
        try
        {
            report = new FlexReport();
        }
        catch (UnauthorizedAccessException ex)
        {
            // The licence check refuses: nothing runs past it.
            Console.WriteLine(ex.Message);
            return;
        }
        Run(report, AppContext.BaseDirectory, Path.Combine(Path.GetTempPath(), "Products"));
    }

    /// <summary>Loads Products.flxr from <paramref name="dir"/>, renders it, prints each page and exports it as CSV.</summary>
    public static string Run(FlexReport report, string dir, string exportFile)
    {
        report.Load(Path.Combine(dir, "Products.flxr"), "Products");
        report.Render();
        Console.WriteLine("{0}: {1} page(s)", report.ReportName, report.PageCount);
        for (int i = 0; i < report.PageCount; i++)
        {
            C1Page page = report.GetLoadedPage(i);
            var texts = page.GetAllFragments().Where(f => !string.IsNullOrEmpty(f.GetText()))
                .OrderBy(f => f.GetPageBounds().Y).ThenBy(f => f.GetPageBounds().X).Select(f => f.GetText());
            Console.WriteLine("-- page {0}: {1}", i + 1, string.Join(" | ", texts));
        }
        ExportFilter filter = ExportProvider.CsvExportProvider.NewExporter();
        filter.FileName = exportFile + "." + filter.DefaultExtension;
        report.RenderToFilter(filter);
        Console.WriteLine("exported to {0}", filter.FileName);
        return filter.FileName;
    }
}
