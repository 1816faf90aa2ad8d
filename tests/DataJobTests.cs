/*
 * Exercises the main window's work on measured data by reaching its private members through
 * reflection: saving and reloading a history file, the history browser's list, load and delete,
 * choosing a point, the wave, spectrum and trend views, and the metric/imperial switch. Most tests
 * start from TestData.LoadedForm, which writes a history file holding points 3, 7 and 9 and loads
 * it into a fresh window, so the expected numbers below are traced from TestData.WriteHistory.
 * Message boxes are answered by the timer that Ui.NewForm starts, and Ui.NextBox(n) waits for the
 * n-th box shown since that window was made.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using A2300;
using MeterStandIn;
using OxyPlot;
using OxyPlot.Series;
using OxyPlot.WindowsForms;
using Xunit;

namespace VibrationMeter.Tests
{
    /// <summary>
    /// The jobs on measured data: save, history manager, point choice, the three views and units.
    /// </summary>
    public class DataJobTests
    {
        private static Dictionary<int, Form1.PointData> Points(Form1 form)
        {
            // Reads the form's private dictionary of points keyed by point number; tests compare
            // against it after loads and unit switches.
            return Ui.Get<Dictionary<int, Form1.PointData>>(form, "allPointData");
        }

        private static List<Form1.DataDetailRow> Shown(Form1 form)
        {
            // Copies the rows bound to the detail grid at this moment into a list, so the
            // assertions read a fixed set of row objects.
            return Ui.Get<BindingList<Form1.DataDetailRow>>(form, "detailRows").ToList();
        }

        private static PlotModel Plot(Form1 form)
        {
            // Returns whichever model the main plot view holds now, so the result changes when the
            // view buttons switch models.
            return Ui.Get<PlotView>(form, "plotView1").Model;
        }

        [Fact]
        public void SaveWritesHistoryFileThatLoadsBack()
        {
            using (var empty = Ui.NewForm())
            {
                // A window with no data refuses to save and shows a single box.
                Ui.Click(empty, "btn_SaveData_Click");
                Assert.Equal("No data！", Ui.NextBox(1));
            }

            using (var form = TestData.LoadedForm())
            using (var reloaded = Ui.NewForm())
            {
                // Listing the folder before and after the save isolates the one new file, so files
                // left by other tests do not matter.
                var before = Directory.GetFiles(Form1.DataFolder);
                Ui.Click(form, "btn_SaveData_Click");
                Assert.Equal("Save Success！", Ui.NextBox(1));
                string saved = Directory.GetFiles(Form1.DataFolder).Except(before).Single();
                Assert.Matches(@"Data\d{8}_\d{6}\.vibdat$", saved);

                Ui.Call(reloaded, "LoadDataFromBin", saved);
                // The file is removed as soon as it is read, so the shared data folder does not
                // grow; the comparison below uses only the reloaded form's memory.
                File.Delete(saved);
                // Every point's raw record bytes and wave segments must survive the round trip
                // unchanged, including point 9, whose lists are empty.
                foreach (var point in Points(form).Values)
                {
                    var copy = Points(reloaded)[point.PointNum];
                    Assert.Equal(point.RawValueBytes, copy.RawValueBytes);
                    Assert.Equal(point.WaveList, copy.WaveList);
                }
            }
        }

        [Fact]
        public void ManagerListsLoadsAndDeletesHistory()
        {
            // The history folder is emptied first so the listing below holds only the three files
            // this test writes.
            foreach (var file in Directory.GetFiles(Form1.DataFolder))
            {
                File.Delete(file);
            }

            using (var form = Ui.NewForm())
            using (var browser = new HistoryBrowserForm())
            {
                browser.Show();
                // With nothing selected, each button shows one box; the timer answers each box
                // inside its modal loop, so Ui.Boxes is complete as soon as Click returns.
                Ui.Click(browser, "btn_Load_Click");
                Ui.Click(browser, "btn_Delete_Click");
                Assert.Equal(new[] { "Select history data first！", "Select data to delete！" }, Ui.Boxes);
                Ui.Click(browser, "btn_Cancel_Click");
                Assert.Equal(DialogResult.Cancel, browser.DialogResult);
            }

            // Two valid history files and one file with the same extension whose content is plain
            // text.
            string older = TestData.WriteHistory(Path.Combine(Form1.DataFolder, "Data20250101_000000.vibdat"));
            string newer = TestData.WriteHistory(Path.Combine(Form1.DataFolder, "Data20261201_120000.vibdat"));
            string other = Path.Combine(Form1.DataFolder, "Other.vibdat");
            File.WriteAllText(other, "not a history file");
            using (var form = Ui.NewForm())
            {
                string[] listed = null;
                string choose = newer;
                // The browser opens as a modal form, so the timer hands it to this callback, which
                // reads every item's FilePath, selects the file held in choose and presses Load.
                Ui.OnDialog = browser =>
                {
                    var list = Ui.Get<ListBox>(browser, "lstHistory");
                    listed = list.Items.Cast<object>().Select(i => Ui.Get<string>(i, "FilePath")).ToArray();
                    list.SelectedIndex = Array.IndexOf(listed, choose);
                    Ui.Click(browser, "btn_Load_Click");
                };
                Ui.Click(form, "btn_DataManager_Click");
                // Other.vibdat is listed even though its content is not a history file; only
                // loading it fails.
                Assert.Equal(new[] { other, newer, older }, listed);
                // Point 9 is listed even though it has no records and no wave.
                Assert.Equal(new byte[] { 3, 7, 9 }, Ui.Get<BindingList<Form1.PointData>>(form, "pointBindingList").Select(p => p.PointNum));
                // The rows shown are point 3's three records, whose acceleration was written as
                // 12.5 plus the record index.
                Assert.Equal(new[] { 12.5f, 13.5f, 14.5f }, Shown(form).Select(r => r.Value_A));
                Assert.Equal(TestData.Times, Shown(form).Select(r => r.Time));
                Assert.Equal("Data Loaded：Data20261201_120000.vibdat", Ui.Get<Label>(form, "statusLabel").Text);
                // The main plot shows point 3's 2048-sample acceleration wave.
                Assert.Equal(2048, ((LineSeries)Plot(form).Series[0]).Points.Count);

                // Changing choose makes the next dialog pick the file that is not a history file.
                choose = other;
                Ui.Click(form, "btn_DataManager_Click");
                Assert.Equal("Load Failed：Invalid File Format！", Ui.NextBox(1));
                // The failed load leaves the three points from the earlier load in place.
                Assert.Equal(3, Points(form).Count);
            }

            using (var form = Ui.NewForm())
            using (var browser = new HistoryBrowserForm())
            {
                browser.Show();
                var list = Ui.Get<ListBox>(browser, "lstHistory");
                // Index 2 is the older file, given the list order checked above.
                list.SelectedIndex = 2;
                // Yes is the answer given to the confirmation box that Delete opens.
                Ui.BoxAnswer = DialogResult.Yes;
                Ui.Click(browser, "btn_Delete_Click");
                Assert.StartsWith("Delete selected data？", Ui.NextBox(1));
                Assert.False(File.Exists(older));
                // The list drops the deleted entry, leaving the newer file and Other.vibdat.
                Assert.Equal(2, list.Items.Count);
            }
        }

        [Fact]
        public void ChoosingPointShowsItsRecordsAndCharts()
        {
            using (var form = TestData.LoadedForm())
            {
                Ui.Click(form, "btn_Trend_Click");
                var list = Ui.Get<DataGridView>(form, "dgv_FileList");
                // Row 1 of the point list is point 7, since the points are listed as 3, 7, 9;
                // CurrentCell is set first because the handler is invoked directly instead of
                // through a mouse click.
                list.CurrentCell = list.Rows[1].Cells[0];
                Ui.Call(form, "Dgv_FileList_CellClick", list, new DataGridViewCellEventArgs(0, 1));
                // Point 7 has two records, each with displacement 0.08.
                Assert.Equal(new[] { 0.08f, 0.08f }, Shown(form).Select(r => r.Value_D));
                Assert.Equal("Trend - Acc. (m/s²)", Plot(form).Title);
                // The trend has one point per record of point 7.
                Assert.Equal(2, ((LineSeries)Plot(form).Series[0]).Points.Count);
                // The wave model's axis is polled with Pump, which runs the message loop for up to
                // ten seconds, because the test does not expect it to be set when the handler
                // returns.
                Assert.True(Ui.Pump(() => Ui.Get<PlotModel>(form, "waveModel").Axes[1].Title == "Disp. (mm)"));

                // Row index -1 is the column header; clicking it must leave point 7 as the current
                // point.
                Ui.Call(form, "Dgv_FileList_CellClick", list, new DataGridViewCellEventArgs(0, -1));
                Assert.Equal(7, Ui.Get<Form1.PointData>(form, "currentPoint").PointNum);

                // In the wave view the new wave is shown from the window's own thread.
                var threads = new List<int>();
                // Every repaint request records the id of the thread that raised it.
                Ui.Get<PlotView>(form, "plotView1").Invalidated += (s, e) => threads.Add(Thread.CurrentThread.ManagedThreadId);
                Ui.Click(form, "btn_WAVE_Click");
                list.CurrentCell = list.Rows[0].Cells[0];
                Ui.Call(form, "Dgv_FileList_CellClick", list, new DataGridViewCellEventArgs(0, 0));
                // Waits for at least two invalidations, then checks that every one ran on the test
                // thread, which created the window.
                Assert.True(Ui.Pump(() => threads.Count >= 2));
                // Row 0 is point 3, whose wave was written as acceleration.
                Assert.Equal("Acc. (m/s²)", Plot(form).Axes[1].Title);
                Assert.All(threads, t => Assert.Equal(Thread.CurrentThread.ManagedThreadId, t));
            }
        }

        [Fact]
        public void WaveSpectrumAndTrendViews()
        {
            using (var form = TestData.LoadedForm())
            {
                Ui.Click(form, "btn_FFT_Click");
                Assert.Equal("FFT", Plot(form).Title);
                // Keeping only spectrum points above 10 leaves the two tones of point 3's wave:
                // 1000 Hz at 50 and 3000 Hz at 20.
                var peaks = ((LineSeries)Plot(form).Series[0]).Points.Where(p => p.Y > 10).ToList();
                Assert.InRange(peaks.OrderByDescending(p => p.Y).First().X, 990, 1010);
                Assert.InRange(peaks.Max(p => p.Y), 45, 51);
                // Above 2000 Hz only the 3000 Hz tone is left, expected between 18 and 21 for an
                // input of 20.
                Assert.InRange(peaks.Where(p => p.X > 2000).Max(p => p.Y), 18, 21);

                Ui.Click(form, "btn_WAVE_Click");
                Assert.Equal(new[] { "Time (ms)", "Acc. (m/s²)" }, Plot(form).Axes.Select(a => a.Title));
                // 2048 samples at 25000 Hz: the last index, 2047, times 1000/25000 gives 81.88 ms,
                // compared to six decimals.
                Assert.Equal(2047 * 1000.0 / 25000, ((LineSeries)Plot(form).Series[0]).Points.Last().X, 6);

                Ui.Click(form, "btn_Trend_Click");
                Assert.Equal("Trend - Vel. (mm/s)", Plot(form).Title);
                // Point 3's velocities were written as 3.2 plus the record index; rounding to four
                // places removes the noise of widening a float to a double.
                Assert.Equal(new[] { 3.2, 4.2, 5.2 }, ((LineSeries)Plot(form).Series[0]).Points.Select(p => Math.Round(p.Y, 4)));
                // A second Trend click moves the trend on to displacement.
                Ui.Click(form, "btn_Trend_Click");
                Assert.Equal("Trend - Disp. (mm)", Plot(form).Title);
            }

            using (var form = Ui.NewForm())
            {
                // With no data loaded, Trend leaves the same model object in the view.
                var before = Plot(form);
                Ui.Click(form, "btn_Trend_Click");
                Assert.Same(before, Plot(form));
            }
        }

        /// <summary>
        /// A wave below 64 samples is drawn without a spectrum.
        /// </summary>
        [Fact]
        public void ShortWaveGetsNoSpectrum()
        {
            using (var form = TestData.LoadedForm())
            {
                var spectrum = Ui.Get<PlotModel>(form, "fftModel");
                var wave = Encoding.Wave(0, 3, new[] { (1000.0, 5.0) });
                // The second segment is cut to 126 bytes, and the wave plot shows 63 points from
                // it, two bytes per sample.
                var point = new Form1.PointData { WaveList = { wave[0], wave[1].Take(126).ToArray() } };
                Ui.Call(form, "DoWaveAndFFT", point);
                Assert.Equal(63, ((LineSeries)Ui.Get<PlotModel>(form, "waveModel").Series[0]).Points.Count);
                // The spectrum model is still the same object, so no new spectrum was built.
                Assert.Same(spectrum, Ui.Get<PlotModel>(form, "fftModel"));
            }
        }

        [Fact]
        public void UnitsSwitchEveryPointAndBack()
        {
            using (var form = TestData.LoadedForm())
            {
                var grid = Ui.Get<DataGridView>(form, "dgv_DataDetail");
                // One click switches every loaded point to imperial and relabels both the button
                // and the grid headers.
                Ui.Click(form, "btn_Unit_Click");
                Assert.Equal("Unit(Imperial)", Ui.Get<Button>(form, "btn_Unit").Text);
                Assert.Equal(new[] { "Acc.(g)", "Vel.(in/s)", "Disp.(mil)" }, new[] { "col_ValueA", "col_ValueV", "col_ValueD" }.Select(c => grid.Columns[c].HeaderText));
                var velocityRow = Points(form)[3].DataRow[0];
                var displacementRow = Points(form)[7].DataRow[0];
                // The factors traced: m/s² × 0.1019716 gives g, mm/s × 0.0393701 gives in/s, and
                // mm × 39.3701 gives mil; point 3's first velocity alarm of 4.5 becomes about
                // 0.177.
                Assert.Equal(12.5f * 0.1019716f, velocityRow.Value_A);
                Assert.Equal(4.5f * 0.0393701f, velocityRow.Alarm1);
                Assert.Equal(0.1f * 39.3701f, displacementRow.Alarm1);
                Assert.Equal(0.08f * 39.3701f, displacementRow.Value_D);
                // The event is built with the value 0, yet the formatted text is 0.177, so the
                // formatter takes the alarm from the row rather than from the event, printing
                // three decimals with the unit in brackets.
                var alarm = new DataGridViewCellFormattingEventArgs(grid.Columns["col_Alarm1"].Index, 0, 0f, typeof(string), new DataGridViewCellStyle());
                Ui.Call(form, "Dgv_DataDetail_CellFormatting", grid, alarm);
                Assert.Equal("0.177(in/s)", alarm.Value);
                Assert.Equal("Acc. (g)", Plot(form).Axes[1].Title);
                Assert.InRange(((LineSeries)Plot(form).Series[0]).Points.Max(p => p.Y), 4.5, 5.5);

                // A history file loaded while imperial is on shows imperial values too.
                Ui.Call(form, "LoadDataFromBin", TestData.WriteHistory(Path.GetTempFileName()));
                // The load replaces the rows, so the row is read again; its values arrive already
                // converted.
                velocityRow = Points(form)[3].DataRow[0];
                Assert.Equal(12.5f * 0.1019716f, velocityRow.Value_A);
                Assert.Equal(3.2f * 0.0393701f, velocityRow.Value_V);
                Assert.Equal(0.08f * 39.3701f, Points(form)[7].DataRow[0].Value_D);
                alarm = new DataGridViewCellFormattingEventArgs(grid.Columns["col_Alarm1"].Index, 0, 0f, typeof(string), new DataGridViewCellStyle());
                Ui.Call(form, "Dgv_DataDetail_CellFormatting", grid, alarm);
                Assert.Equal("0.177(in/s)", alarm.Value);

                // Switching back restores the original values, and the exact float comparisons
                // require the very values that were loaded, not merely close ones.
                Ui.Click(form, "btn_Unit_Click");
                Assert.Equal("Unit(Metric)", Ui.Get<Button>(form, "btn_Unit").Text);
                Assert.Equal(3.2f, velocityRow.Value_V);
                Assert.Equal(4.5f, velocityRow.Alarm1);
                Assert.Equal(12.5f, velocityRow.Value_A);
                Assert.Equal("Acc.(m/s²)", grid.Columns["col_ValueA"].HeaderText);
            }
        }
    }
}
