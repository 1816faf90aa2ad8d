/*
 * Checks the single-point Excel and Word reports and the batch exports of every point, either by
 * calling Form1.DataExporter directly or by clicking the form's buttons with their dialogs
 * answered through Ui.OnDialog. Files go into fresh temporary folders and are read back: Excel
 * workbooks with ExcelPackage, Word output as plain text lines. Progress is gathered by Reports,
 * so the reported values can be compared exactly and in order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using A2300;
using OfficeOpenXml;
using OxyPlot;
using Xunit;

namespace VibrationMeter.Tests
{
    /// <summary>
    /// Excel and Word reports of one point, and the batch exports of all points.
    /// </summary>
    public class ReportTests
    {
        /// <summary>
        /// Unlike Progress&lt;T&gt;, Report adds each value at once on the calling thread, with
        /// nothing posted to a synchronization context.
        /// </summary>
        private class Reports : List<int>, IProgress<int>
        {
            public void Report(int value)
            {
                Add(value);
            }
        }

        private static Form1.PointData Current(Form1 form)
        {
            return Ui.Get<Form1.PointData>(form, "currentPoint");
        }

        private static string TempDir()
        {
            // A GUID name gives each test its own folder, so the file patterns below see only that
            // test's files.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void ExcelReportHoldsFieldsTableAndPictures()
        {
            using (var form = Ui.NewForm())
            {
                Ui.Click(form, "btn_EXCEL_Click");
                // Without a current point, the button shows one box and opens no dialog.
                Assert.Equal("Select a point first！", Ui.NextBox(1));
            }

            using (var form = TestData.LoadedForm())
            {
                var dialogs = new List<string>();
                // The first InfoDialog is cancelled and the second accepted; any other modal form
                // is closed with Cancel.
                Ui.OnDialog = f =>
                {
                    dialogs.Add(f.GetType().Name);
                    if (f is InfoDialog)
                    {
                        Ui.Click(f, dialogs.Count == 1 ? "btnCancel_Click" : "btnOK_Click");
                    }
                    else
                    {
                        f.DialogResult = DialogResult.Cancel;
                    }
                };
                Ui.Click(form, "btn_EXCEL_Click");
                Ui.Click(form, "btn_EXCEL_Click");
                // The first click stops at the cancelled info dialog; the second passes it and
                // then has its next dialog cancelled, for three dialogs and no boxes in all.
                Assert.Equal(3, dialogs.Count);
                Assert.Empty(Ui.Boxes);

                Ui.Click(form, "btn_Unit_Click");
                string path = Path.Combine(TempDir(), "Point3_stamp.xlsx");
                // Exported while imperial is on, so the sheet's units and numbers come out
                // converted.
                new Form1.DataExporter().ExportSingleToExcel(Current(form), path, "Acme", "Fan 3", "NDE", "Li", "weekly", false);
                using (var package = new ExcelPackage(new FileInfo(path)))
                {
                    var ws = package.Workbook.Worksheets[1];
                    Assert.Equal(new[] { "Acme", "Fan 3", "NDE", "Li", "weekly" }, Enumerable.Range(1, 5).Select(r => ws.Cells[r, 2].Text));
                    Assert.Equal("Time", ws.Cells[6, 1].Text);
                    // Row 8 holds the table headers and row 9 the first record: the velocity 3.2
                    // in in/s and the alarm 4.5 shown as 0.177 with a space before the unit; row
                    // 11, the third record, carries the last time.
                    Assert.Equal("Acc.(g)", ws.Cells[8, 2].Text);
                    Assert.Equal(3.2f * 0.0393701f, Convert.ToSingle(ws.Cells[9, 3].Value));
                    Assert.Equal("0.177 (in/s)", ws.Cells[9, 5].Text);
                    Assert.Equal("2026-12-31 23:59:59", ws.Cells[11, 9].Text);
                    Assert.Equal(new[] { "Trend", "Wave", "Spectrum" }, ws.Drawings.Select(d => d.Name));
                }
            }
        }

        /// <summary>
        /// The report pictures give a displacement wave (point 7) the unit mm in metric.
        /// </summary>
        [Fact]
        public void ReportChartsLabelDisplacementInMillimetres()
        {
            using (var form = TestData.LoadedForm())
            {
                var exporter = new Form1.DataExporter();
                var point = Ui.Get<Dictionary<int, Form1.PointData>>(form, "allPointData")[7];
                // Point 7's wave was written as displacement, so both report charts label the axis
                // in mm.
                Assert.Equal("Disp. (mm)", ((PlotModel)Ui.Call(exporter, "CreateWaveformModel", point, true)).Axes[1].Title);
                Assert.Equal("Disp. (mm)", ((PlotModel)Ui.Call(exporter, "CreateSpectrumModel", point, true)).Axes[1].Title);
            }
        }

        [Fact]
        public void WordReportHoldsFieldsTableAndPictures()
        {
            using (var form = Ui.NewForm())
            {
                Ui.Click(form, "btn_WORD_Click");
                // Without a current point, the Word button shows one box.
                Assert.Equal("Select one point first！", Ui.NextBox(1));
            }

            using (var form = TestData.LoadedForm())
            {
                string path = Path.Combine(TempDir(), "Point3_stamp.doc");
                var progress = new Reports();
                new Form1.DataExporter().ExportSingleToWord(Current(form), path, "Acme", "Fan 3", "NDE", "Li", "weekly", progress);
                // The report is read back as text lines.
                string[] lines = File.ReadAllLines(path);
                Assert.Equal(new[] { "Company: Acme", "Equipment: Fan 3", "Point: NDE", "Operator: Li", "Remark: weekly" }, lines.Take(5));
                Assert.Contains("Serial\tAcc.(m/s²)\tVel.(mm/s)\tDisp.(mm)\tAlarm1\tAlarm2\tBand\tStat\tTime", lines);
                // Point 3's first record: acceleration and velocity with six decimals,
                // displacement 0.045 with seven, and the status OK from its flag arguments 1, 1,
                // 0.
                Assert.Contains("1\t12.500000\t3.200000\t0.0450000\t4.500 (mm/s)\t7.100 (mm/s)\t10-500Hz\tOK\t2026-10-03 08:15:42", lines);
                // Each of the three charts appears as one line giving its pixel size and its shown
                // size in points.
                Assert.Equal(3, lines.Count(l => l == "[Picture 800x500 px, shown 500x300 pt]"));
                // A single-point export reports only 100.
                Assert.Equal(new[] { 100 }, progress);
            }
        }

        [Fact]
        public void BatchExportsWriteFilesPerPoint()
        {
            using (var form = TestData.LoadedForm())
            {
                var all = Ui.Get<Dictionary<int, Form1.PointData>>(form, "allPointData");
                var exporter = new Form1.DataExporter();
                string dir = TempDir();

                exporter.ExportAllToCsv(all, dir);
                // The box counts three files, one per point including point 9.
                Assert.Equal($"EXCEL Export， 3 File，Save as {dir}", Ui.NextBox(1));
                string csv = Directory.GetFiles(dir, "Point3_data_*.csv").Single();
                // A header line plus point 3's three records; line index 2 is the second record.
                Assert.Equal(4, File.ReadAllLines(csv).Length);
                Assert.StartsWith("2,13.5,4.2,", File.ReadAllLines(csv)[2]);

                var progress = new Reports();
                exporter.ExportAllToExcel(all, dir, true, progress);
                // Excel files exist only for points 3 and 7, with the name prefix spelled Ponit as
                // the exporter writes it; point 9 gets none.
                Assert.Equal(new[] { "Ponit3", "Ponit7" }, Directory.GetFiles(dir, "*.xlsx").Select(f => Path.GetFileName(f).Split('_')[0]).OrderBy(n => n));
                // The values 33 and 66 are one and two thirds of the three points; 100 is not
                // reported.
                Assert.Equal(new[] { 33, 66 }, progress);
                using (var package = new ExcelPackage(new FileInfo(Directory.GetFiles(dir, "Ponit7_*.xlsx").Single())))
                {
                    Assert.Equal(3, package.Workbook.Worksheets[1].Drawings.Count);
                    // Row 2, column 4 holds point 7's first displacement, 0.08.
                    Assert.Equal("0.08", package.Workbook.Worksheets[1].Cells[2, 4].Text);
                }

                exporter.ExportAllToWord(all, dir);
                var docs = Directory.GetFiles(dir, "*.docx").OrderBy(f => f).ToArray();
                Assert.Equal(new[] { "Point3", "Point7" }, docs.Select(f => Path.GetFileName(f).Split('_')[0]));
                // Sorting by name puts Point7's file second.
                Assert.Equal("Report - Point 7", File.ReadLines(docs[1]).First());
                Assert.Equal(3, File.ReadLines(docs[1]).Count(l => l.StartsWith("[Picture 800x500 px")));
            }
        }
    }
}
