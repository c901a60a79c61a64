/*
 * UI tests that drive the report form through the Report and Ui helpers inside Ui.Run, grouped
 * into loading data, the pivot summary, saved layouts, and printing or export. A test builds a
 * Report for a page, fills its filters and calls Display, then asserts on the grid, the pivot or
 * dialog text. A dialog that a step opens is answered by a handler passed to Ui.OnDialog before
 * that step. Where several dialogs follow each other, the handlers are registered in the order the
 * test expects them to appear. The figures asserted come from the rows the report loads, such as
 * five Acme rows in all.
 */
using DevExpress.XtraEditors;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SYRAREX.Winform.Tests
{
    public class DisplayTests
    {
        [Fact]
        public void PivotPageListsItsFiltersAndDisplaysTheMatchingRows()
        {
            Ui.Run(() =>
            {
                Report report = new Report("1,Pivot");
                // The pivot page's filter controls carry their caption as the third '$'-separated
                // part of their Tag, and the expected order is the order the form lists them.
                Assert.Equal(new[] { "Customer", "From Date", "To Date", "Region" }, report.Filters.Select(control => control.Tag.ToString().Split('$')[2]));
                // The customer lookup is already filled before any Display, with its items in this
                // order.
                Assert.Equal(new object[] { "Acme", "Globex", "Initech" }, ((SearchLookUpEdit)report.Filter("Customer")).Items.Cast<object>());

                // The filter label asserted below shows these three values landing in Customer,
                // From Date and To Date.
                report.Display("Acme", "01-Jan-2026", "31-Jan-2026");

                Assert.Equal(new object[] { "Acme", "Acme", "Acme" }, report.Column("Customer"));
                // Only the Acme rows inside the range remain, on days 5, 10 and 14; the days are
                // sorted first so the grid's row order does not matter.
                Assert.Equal(new[] { 5, 10, 14 }, report.Column("SaleDate").Select(date => ((DateTime)date).Day).OrderBy(day => day));
                DataTable table = (DataTable)report.GridControl.DataSource;
                // The bound table holds typed columns rather than text, which the DateTime casts
                // above rely on.
                Assert.Equal(new[] { typeof(DateTime), typeof(int), typeof(decimal), typeof(bool) }, new[] { "SaleDate", "Quantity", "Amount", "Paid" }.Select(name => table.Columns[name].DataType));
                report.Grid.CurrentCell = report.Grid.Rows[0].Cells["Customer"];
                // BeginEdit returning false on a data cell shows the grid is read-only.
                Assert.False(report.Grid.BeginEdit(false));
                // Each filter that is set adds a ' | ' segment to the label, which is why the text
                // starts with a separator.
                Assert.Equal(" | Customer = Acme | From Date From : 01-Jan-2026 | To Date To : 31-Jan-2026", report.Get<LabelControl>("lblFilter").Text);
            });
        }

        [Fact]
        public void GenericPageShowsItsVisibleFiltersAndTheRowsOfTheFactoryInTheRange()
        {
            Ui.Run(() =>
            {
                Report report = new Report("2,Generic");
                // The generic page's tags hold the caption before the first comma; the Visible
                // test leaves out hidden filters such as A.FactoryID.
                Assert.Equal(new[] { "Customer", "From Date", "To Date" }, report.Filters.Where(control => control.Visible).Select(control => control.Tag.ToString().Split(',')[0]));
                Assert.False(report.Filter("A.FactoryID").Visible);

                // No customer is given, so the rows are limited only by the range and by the
                // hidden factory filter, as the FactoryID check shows.
                report.Display(null, "01-Feb-2026", "28-Feb-2026");

                Assert.Equal(new[] { 2, 11, 18 }, report.Column("SaleDate").Select(date => ((DateTime)date).Day).OrderBy(day => day));
                Assert.All(report.Column("FactoryID"), factory => Assert.Equal(1, factory));
            });
        }

        [Fact]
        public void MandatoryFilterLeftEmptyIsAskedForAndShowsNothing()
        {
            Ui.Run(() =>
            {
                Report report = new Report("1,Pivot");
                string message = null;
                // Registered before Display because the customer is mandatory: Display raises the
                // prompt, and the handler records its text and dismisses it.
                Ui.OnDialog(dialog =>
                {
                    message = Ui.Text(dialog);
                    Ui.Click(dialog, "OK");
                });

                report.Display(null, "01-Jan-2026");

                Assert.Equal("Select Customer", message);
                // After the prompt nothing is bound and no rows are shown.
                Assert.Null(report.GridControl.DataSource);
                Assert.Equal(0, report.Grid.Rows.Count);
            });
        }

        [Fact]
        public void LoadFilterShowsThePopupAgainAndASecondDisplayReplacesTheRows()
        {
            Ui.Run(() =>
            {
                Report report = new Report("1,Pivot");
                // After a Display the filter popup is hidden; btnLoadFilter brings it back for a
                // second Display.
                report.Display("Acme", "01-Jan-2026", "31-Jan-2026");
                Assert.False(report.Popup.Visible);

                report.Click("btnLoadFilter");
                Assert.True(report.Popup.Visible);
                report.Display("Globex");

                // The second customer's rows replace the earlier Acme rows rather than being added
                // to them.
                Assert.Equal(new object[] { "Globex" }, report.Column("Customer"));
            });
        }

        [Fact]
        public void FailedCallIsReportedAndGivesNoRows()
        {
            Ui.Run(() =>
            {
                string message = null;
                Ui.OnDialog(dialog =>
                {
                    message = Ui.Text(dialog);
                    Ui.Click(dialog, "OK");
                });

                // Calls the API helper directly on an endpoint the test expects to fail; Ui.Await
                // gives the result of the returned task, which is null after the failure, and the
                // handler above captures the message shown.
                List<dynamic> rows = Ui.Await(new CommonFunctions().GetDataFromApi("http://localhost:1/api/Common/GetPivotReportDetails", new Dictionary<string, object>()));

                Assert.Null(rows);
                Assert.NotNull(message);
            });
        }
    }

    public class SummaryTests
    {
        /// <summary>
        /// Loads all Acme rows, then switches to the Summary view with the region and product
        /// layout that the PivotText lookups address as row value, column value.
        /// </summary>
        private static Report Summary()
        {
            Report report = new Report("1,Pivot");
            report.Display("Acme");
            report.View("Summary");
            report.ShowRegionByProduct();
            return report;
        }

        [Fact]
        public void SummaryShowsTheSumOfEachRegionAndProductWithZeroSumsBlank()
        {
            Ui.Run(() =>
            {
                Report report = Summary();

                Assert.False(report.GridControl.Visible);
                Assert.True(report.Pivot.Visible);
                Assert.True(report.Get<SimpleButton>("btnShowTotal").Visible);
                // North and Bolts is read as a row value and a column value; the East and South
                // checks use the same lookup.
                Assert.Equal("360.50", report.PivotText("North", "Bolts"));
                Assert.Equal("48.20", report.PivotText("East", "Bolts"));
                Assert.Equal("15.00", report.PivotText("South", "Screws"));
                // North has no Nuts rows, so the pivot leaves that cell empty instead of writing
                // zero.
                Assert.Equal("", report.PivotText("North", "Nuts"));
            });
        }

        [Fact]
        public void ShowHideTotalHidesTheTotalsAndShowsThemAgain()
        {
            Ui.Run(() =>
            {
                Report report = Summary();
                // 360.50 for North plus 48.20 for East gives 408.70 for Bolts.
                Assert.Equal("408.70", report.PivotText("Grand Total", "Bolts"));

                report.Click("btnShowTotal");
                // The pivot adds a Grand Total line or column only while every field of that axis
                // has automatic totals, so after one click no line of its text mentions Grand
                // Total.
                Assert.DoesNotContain(report.PivotLines, line => line.Contains("Grand Total"));

                report.Click("btnShowTotal");
                // With totals back, the corner shows 408.70 for Bolts plus South's 15.00 of
                // Screws, which is 423.70.
                Assert.Equal("423.70", report.PivotText("Grand Total", "Grand Total"));
            });
        }

        [Fact]
        public void FieldMovedBackToTheFilterAreaKeepsItSortedByCaption()
        {
            Ui.Run(() =>
            {
                Report report = Summary();

                report.Move("Region", "Filter Area");

                List<string> captions = report.Pivot.Fields.Where(field => field.Area == DevExpress.XtraPivotGrid.PivotArea.FilterArea).OrderBy(field => field.AreaIndex).Select(field => field.Caption).ToList();
                Assert.Contains("Region", captions);
                // Filter-area captions taken in AreaIndex order must already be alphabetical, so
                // the moved field has to land in its sorted place rather than simply at the end.
                Assert.Equal(captions.OrderBy(caption => caption), captions);
            });
        }

        [Fact]
        public void DoubleClickedCellShowsItsSourceRowsWithAPositiveValue()
        {
            Ui.Run(() =>
            {
                Report report = Summary();
                string title = null;
                List<object> amounts = null;
                Ui.OnDialog(dialog =>
                {
                    title = dialog.Text;
                    // The drill-down dialog's only grid holds the cell's source rows; the Amount
                    // values are read before closing so that the double-click call can return.
                    amounts = Ui.All<DataGridView>(dialog).Single().Rows.Cast<DataGridViewRow>().Select(row => row.Cells["Amount"].Value).ToList();
                    dialog.Close();
                });

                // The pivot keys its cells by column then row, so the Point is passed to CellClick
                // row first; OnCellDoubleClick raises the grid's event, which the pivot turns into
                // its own only for cells that have source rows.
                System.Drawing.Point cell = report.PivotCell("North", "Grand Total");
                Ui.CellClick(report.Pivot, cell.Y, cell.X, "OnCellDoubleClick");

                Assert.Equal("Underlying Data - 3 Records", title);
                // 120.50 + 240.00 = 360.50, matching North's total.
                Assert.Equal(new object[] { 120.50m, 240.00m }, amounts.OrderBy(amount => amount));
            });
        }

        [Fact]
        public void DetailAgainHidesThePivotAndShowsTheSameRows()
        {
            Ui.Run(() =>
            {
                Report report = Summary();

                report.View("Detail");

                Assert.False(report.Pivot.Visible);
                Assert.True(report.GridControl.Visible);
                // Back in Detail, the grid shows the same five Acme rows as before the pivot was
                // shown.
                Assert.Equal(5, report.Grid.Rows.Count);
            });
        }
    }

    public class LayoutTests
    {
        private static Report Detail()
        {
            Report report = new Report("1,Pivot");
            report.Display("Acme");
            return report;
        }

        [Fact]
        public void SaveLayoutStoresTheNamedGridFormatAndAsksForAName()
        {
            Ui.Run(() =>
            {
                Report report = Detail();
                // Moving Amount to the first display position gives the saved layout something to
                // differ by.
                report.Grid.Columns["Amount"].DisplayIndex = 0;

                report.SaveLayout("Mine");
                // Formats lists the names stored for one kind of layout, and Mine is the only grid
                // format.
                Assert.Equal(new[] { "Mine" }, Report.Formats("grid"));

                string message = null;
                Ui.OnDialog(dialog => Ui.Click(dialog, "OK"));
                Ui.OnDialog(dialog =>
                {
                    message = Ui.Text(dialog);
                    Ui.Click(dialog, "OK");
                });
                // The first dialog is the name prompt, answered empty with OK; the second is the
                // message that follows. No format is added.
                report.Click("btnSaveLayout");
                Assert.Equal("Value Not Entered", message);
                Assert.Equal(new[] { "Mine" }, Report.Formats("grid"));
            });
        }

        [Fact]
        public void LoadLayoutRestoresTheOnlyGridFormat()
        {
            Ui.Run(() =>
            {
                Report report = Detail();
                report.Grid.Columns["Amount"].DisplayIndex = 0;
                List<string> saved = report.ColumnOrder;
                report.SaveLayout("Mine");
                report.Grid.Columns["Amount"].DisplayIndex = 7;
                Assert.NotEqual(saved, report.ColumnOrder);

                // With a single grid format, btnLoad restores it without a chooser, and the result
                // is polled with Ui.WaitFor rather than asserted right after the click.
                report.Click("btnLoad");

                Ui.WaitFor(() => report.ColumnOrder.SequenceEqual(saved), "the saved column order");
            });
        }

        private static Report TwoPivotFormats()
        {
            // Saves ByRegion with Region in the row area, and ByProduct with Region filtered and
            // Product as rows, then opens the chooser.
            Report report = Detail();
            report.View("Summary");
            report.ShowRegionByProduct();
            report.SaveLayout("ByRegion");
            report.Move("Region", "Filter Area");
            report.Move("Product", "Row Area");
            report.SaveLayout("ByProduct");
            report.Click("btnLoad");
            // Waits until the chooser shows both formats; DoEvents then lets pending messages
            // finish before the test clicks a row.
            Ui.WaitFor(() => Chooser(report).Visible && Chooser(report).Rows.Count == 2, "the format chooser");
            Application.DoEvents();
            return report;
        }

        private static DataGridView Chooser(Report report)
        {
            // The empty grid stands in while no chooser grid exists, so the wait's check does not
            // throw, and its zero rows keep the wait going.
            return Ui.All<DataGridView>(report.Get<PopupContainerControl>("formatpopupContainerControl")).SingleOrDefault() ?? new DataGridView();
        }

        [Fact]
        public void ChooserListsThePivotFormatsAndRestoresTheClickedOne()
        {
            Ui.Run(() =>
            {
                Report report = TwoPivotFormats();
                DataGridView chooser = Chooser(report);
                // The formats are listed in the order they were saved.
                Assert.Equal(new[] { "ByRegion", "ByProduct" }, chooser.Rows.Cast<DataGridViewRow>().Select(row => row.Cells[0].Value.ToString()));

                Ui.CellClick(chooser, 0, 0, "OnCellClick");

                // Clicking the first row restores ByRegion, which puts Region back in the row area
                // and closes the chooser.
                Ui.WaitFor(() => report.Pivot.Fields.Single(field => field.FieldName == "Region").Area == DevExpress.XtraPivotGrid.PivotArea.RowArea, "the chosen layout");
                Assert.False(chooser.Visible);
            });
        }

        [Fact]
        public void ChooserDeletesTheFormatAfterConfirmation()
        {
            Ui.Run(() =>
            {
                Report report = TwoPivotFormats();
                DataGridView chooser = Chooser(report);
                // The right mouse-down on the second row comes before its menu is used; the first
                // row's name is the one that should remain.
                Ui.CellClick(chooser, 1, 0, "OnCellMouseDown", MouseButtons.Right);
                string kept = chooser.Rows[0].Cells[0].Value.ToString();
                // Answers the delete confirmation with Yes.
                Ui.OnDialog(dialog => Ui.Click(dialog, "Yes"));

                chooser.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(item => item.Text == "Delete Format").PerformClick();

                Ui.WaitFor(() => chooser.Rows.Count == 1, "the format to go");
                Assert.Equal(kept, chooser.Rows[0].Cells[0].Value.ToString());
                // The store keeps only the remaining pivot format.
                Assert.Equal(new[] { kept }, Report.Formats("pivot"));
            });
        }

        [Fact]
        public void SwitchingToSummaryLoadsTheOnlyPivotFormat()
        {
            Ui.Run(() =>
            {
                Report report = Detail();
                report.View("Summary");
                report.ShowRegionByProduct();
                report.SaveLayout("Only");
                report.Move("Region", "Filter Area");
                report.View("Detail");

                report.View("Summary");

                // With only one pivot format saved, returning to Summary reapplies it, which moves
                // Region from the filter area back to the row area.
                Ui.WaitFor(() => report.Pivot.Fields.Single(field => field.FieldName == "Region").Area == DevExpress.XtraPivotGrid.PivotArea.RowArea, "the saved layout");
            });
        }
    }

    public class PrintTests
    {
        private static string Preview(Report report)
        {
            string text = null;
            // Print opens the preview window, whose single TextBox holds the whole document; the
            // handler copies the text and closes the window so Click returns.
            Ui.OnDialog(dialog =>
            {
                text = Ui.All<TextBox>(dialog).Single().Text;
                dialog.Close();
            });
            report.Click("btnPrint");
            return text;
        }

        private static string Export(Report report, string extension)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension);
            // The save dialog is pointed at a fresh temp path; the printing layer writes plain
            // text for any extension, so reading the file as text works for .xlsx and .pdf alike.
            Ui.OnDialog(dialog => Ui.SaveAs(dialog, path));
            report.Click("btnExport");
            return File.ReadAllText(path);
        }

        [Fact]
        public void PrintPreviewShowsHeaderRowsAndFooterOfTheGridAndThePivot()
        {
            Ui.Run(() =>
            {
                Report report = new Report("1,Pivot");
                report.Display("Acme");

                string detail = Preview(report);
                // The header area's title line is directly followed by the filter text.
                Assert.Contains("Report" + Environment.NewLine + " | Customer = Acme", detail);
                Assert.Equal(5, detail.Split('\n').Count(line => line.Contains("\tAcme\t")));
                // The page-info line of the single-page text document.
                Assert.Contains("Page 1 of 1", detail);

                report.View("Summary");
                report.ShowRegionByProduct();
                // Tab-separated pivot line: North, 360.50 under Bolts, empty Nuts and Screws
                // cells, then North's grand total of 360.50.
                Assert.Contains("North\t360.50\t\t\t360.50", Preview(report));
            });
        }

        [Fact]
        public void ExportWritesTheHeaderAndTheShownRows()
        {
            Ui.Run(() =>
            {
                Report report = new Report("1,Pivot");
                report.Display("Acme");

                foreach (string extension in new[] { ".xlsx", ".pdf" })
                {
                    string file = Export(report, extension);
                    // Each extension gives the same content: the filter text and the five Acme
                    // rows.
                    Assert.Contains(" | Customer = Acme", file);
                    Assert.Equal(5, file.Split('\n').Count(line => line.Contains("\tAcme\t")));
                }

                report.View("Summary");
                report.ShowRegionByProduct();
                Assert.Contains("North\t360.50\t\t\t360.50", Export(report, ".xlsx"));
            });
        }

        [Fact]
        public void DrillDownExportsItsRows()
        {
            Ui.Run(() =>
            {
                Report report = new Report("1,Pivot");
                report.Display("Acme");
                report.View("Summary");
                report.ShowRegionByProduct();
                string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
                string message = null;
                // Three dialogs follow each other: the drill-down window, where Export to Excel is
                // clicked before it closes, then the save dialog, then the result message.
                Ui.OnDialog(dialog =>
                {
                    Ui.Click(dialog, "Export to Excel");
                    dialog.Close();
                });
                Ui.OnDialog(dialog => Ui.SaveAs(dialog, path));
                Ui.OnDialog(dialog =>
                {
                    message = Ui.Text(dialog);
                    Ui.Click(dialog, "OK");
                });

                System.Drawing.Point cell = report.PivotCell("North", "Bolts");
                Ui.CellClick(report.Pivot, cell.Y, cell.X, "OnCellDoubleClick");

                Assert.Equal("Exported successfully!", message);
                Assert.Equal(3, File.ReadAllLines(path).Length);
            });
        }
    }
}
