/*
 * Builds a design with one detection step in one primary procedure, exports it through the
 * spreadsheet export with an explicit author, then opens the xlsx with the Open XML SDK. It checks
 * that there is exactly one sheet, named TASK, and reads the sheet's cells into a map to check the
 * title, the author and the setup heading.
 */
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using EVRALIX.DataConverters.RALNERELDiagSheet;
using EVRALIX.Project;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Tests;
using EVRALIX.Workbench;
using Xunit;

namespace DesignViewer.Tests.DataConverters;

public class RALNERELDiagnosticSpreadsheetExportTests
{
    [Fact]
    public void EachDetectionStepBecomesATaskSheetWithTitleAndAuthor()
    {
        var test = new Test(true) { ID = 5, Name = "Pressure test" };
        DiagnosticStep step = DiagnosticStep.CreateTestStep(1, "Check pressure", test);
        step.IsDetectionTest = true;
        var procedure = new DiagnosticProcedure();
        // One detection step is added, so the export is expected to write exactly one task sheet.
        procedure.DetectionSteps.Add(step);
        var strategy = new DiagnosticStrategy();
        strategy.PrimaryProcedures.Add(procedure);
        var design = new ProjectData();
        design.DiagnosticStrategies.Add(strategy);
        var diagnostic = new WorkbenchDiagnostic { Name = "Hydraulic Check" };
        diagnostic.Design = design;
        // ExplicitlyDefined makes the export use ProcedureAuthorExplicit as the author text
        // written into cell F1.
        var options = new RALNERELDiagnosticSpreadsheetOptions
        {
            ProcedureAuthorSource = ProcedureAuthorSource.ExplicitlyDefined,
            ProcedureAuthorExplicit = "J. Smith",
        };

        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
        try
        {
            RALNERELDiagnosticSpreadsheetExport.Export(diagnostic, options, file);

            using SpreadsheetDocument document = SpreadsheetDocument.Open(file, false);
            WorkbookPart workbook = document.WorkbookPart!;
            // Assert.Single fails for zero sheets or for more than one, and returns the sheet when
            // there is exactly one.
            Sheet sheet = Assert.Single(workbook.Workbook.Descendants<Sheet>());
            Assert.Equal("TASK", sheet.Name!.Value);
            // The sheet element holds only a relationship ID, and GetPartById resolves it to the
            // worksheet part that holds the cells.
            var worksheet = (WorksheetPart)workbook.GetPartById(sheet.Id!.Value!);
            // The map goes from cell reference to raw value text; ToDictionary would throw if a
            // reference occurred twice.
            Dictionary<string, string?> cells = worksheet.Worksheet.Descendants<Cell>()
                .ToDictionary(c => c.CellReference!.Value!, c => c.CellValue?.Text);
            Assert.Equal("Title: Hydraulic Check", cells["A1"]);
            Assert.Equal("Author: J. Smith", cells["F1"]);
            Assert.Equal("INITIAL SETUP", cells["B3"]);
        }
        finally
        {
            // The finally block removes the exported file even when an assertion fails.
            File.Delete(file);
        }
    }
}
