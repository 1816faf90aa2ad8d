/*
 * Drives connecting, the handshake and loading against a Meter that serves a text script over a
 * serial line, and decodes single records built by Encoding.Record. Each script names points with
 * point lines followed by their wave and record lines; Meter.Parse reads it, and Start opens the
 * line whose port name is then given to the form. Box numbers passed to Ui.NextBox count every box
 * since the window was made, so a load's result is the third box, after the Connect box and the
 * Connected box.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO.Ports;
using System.Linq;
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
    /// Connect and Load against the meter stand-in on a virtual serial line, and the decoding
    /// of the meter's records.
    /// </summary>
    public class MeterTests
    {
        /// <summary>
        /// Adds the port name to the combo box directly instead of refreshing the list, selects it,
        /// and clicks the open/close button.
        /// </summary>
        private static void Connect(Form1 form, string port)
        {
            var combo = Ui.Get<ComboBox>(form, "cbo_Serial");
            combo.Items.Add(port);
            combo.SelectedItem = port;
            Ui.Click(form, "btn_OpenClose_Click");
        }

        [Fact]
        public void ConnectHandshakesAndDisconnects()
        {
            using (var line = Meter.Parse("point 1").Start("/dev/ttyUSB7"))
            using (var form = Ui.NewForm())
            {
                var button = Ui.Get<Button>(form, "btn_OpenClose");
                // No port is selected yet, so the click only shows a box.
                Ui.Click(form, "btn_OpenClose_Click");
                Assert.Equal("Select Port", Ui.NextBox(1));

                // Refreshing lists the port that the Meter was started on.
                Ui.Call(form, "RefreshSerialPort");
                var combo = Ui.Get<ComboBox>(form, "cbo_Serial");
                Assert.Contains("/dev/ttyUSB7", combo.Items.Cast<string>());
                combo.SelectedItem = "/dev/ttyUSB7";
                Ui.Click(form, "btn_OpenClose_Click");
                // This is box 2, because the Select Port box was box 1.
                Assert.Equal("Connected！", Ui.NextBox(2));
                Assert.Equal("Disconnect", button.Text);
                Assert.Equal(Color.LightGreen, button.BackColor);

                // A second click on the same button disconnects and closes the serial port.
                Ui.Click(form, "btn_OpenClose_Click");
                Assert.False(Ui.Get<SerialPort>(form, "serialPort").IsOpen);
                Assert.Equal("Connect", button.Text);
            }
        }

        [Fact]
        public void ConnectFailsWhenNothingAnswers()
        {
            // Nothing answers on this line, so the handshake gets no reply.
            using (var line = VirtualLine.Open(null))
            using (var form = Ui.NewForm())
            {
                // The click returns while the handshake waits, so the window keeps working.
                var clock = Stopwatch.StartNew();
                Connect(form, line.PortName);
                Assert.InRange(clock.ElapsedMilliseconds, 0, 1000);
                // The failure box may take up to 40 seconds; afterwards the port is closed again
                // and the button reset.
                Assert.Equal("Connect Failed", Ui.NextBox(1, 40000));
                Assert.False(Ui.Get<SerialPort>(form, "serialPort").IsOpen);
                Assert.Equal("Connect", Ui.Get<Button>(form, "btn_OpenClose").Text);
            }
        }

        [Fact]
        public void LoadReadsEveryPointFromTheMeter()
        {
            // Point 4 has one record and a 25 Hz wave; point 1 has a 1000 Hz wave and ten records
            // whose month is i % 3 + 10, so i = 1, 2, 3 give months 11, 12 and 10, with day i.
            string data = "point 4\nwave 2 1 25:0.08\nrecord 2.1 1.5 0.08 0.1 0.15 2 0 0 2026-09-29 07:07:07\npoint 1\nwave 0 3 1000:50\n"
                + string.Join("\n", Enumerable.Range(1, 10).Select(i => $"record {10 + i} {i}.5 0.04 4.5 7.1 1 1 1 2026-{i % 3 + 10}-{i:00} 12:34:56"));
            using (var line = Meter.Parse(data).Start())
            using (var form = Ui.NewForm())
            {
                // Without a connection, Load only shows a box.
                Ui.Click(form, "btn_LoadData_Click");
                Assert.Equal("Connect", Ui.NextBox(1));

                Connect(form, line.PortName);
                Assert.Equal("Connected！", Ui.NextBox(2));
                Ui.Click(form, "btn_LoadData_Click");
                // The button is disabled while the load runs and is enabled again once the result
                // box has been answered.
                Assert.False(Ui.Get<Button>(form, "btn_LoadData").Enabled);
                // The load may take up to 60 seconds, and the text is matched exactly as the form
                // writes it.
                Assert.Equal("Fineshed！\n Success: 2 Point\n Fail: 0 Point", Ui.NextBox(3, 60000));
                Assert.True(Ui.Get<Button>(form, "btn_LoadData").Enabled);
                Assert.Equal("Fineshed！ 2/2 Point", Ui.Get<Label>(form, "statusLabel").Text);

                var points = Ui.Get<System.ComponentModel.BindingList<Form1.PointData>>(form, "pointBindingList");
                // Both points arrive, listed as 1 then 4, although the script names point 4 first.
                Assert.Equal(new byte[] { 1, 4 }, points.Select(p => p.PointNum));
                var rows = Ui.Get<System.ComponentModel.BindingList<Form1.DataDetailRow>>(form, "detailRows");
                // The rows shown are point 1's ten records.
                Assert.Equal(10, rows.Count);
                Assert.Equal(new DateTime(2026, 11, 1, 12, 34, 56), rows[0].Time);
                Assert.Equal(new DateTime(2026, 12, 2, 12, 34, 56), rows[1].Time);
                Assert.Equal(new DateTime(2026, 10, 3, 12, 34, 56), rows[2].Time);
                // The first record's acceleration is 10 + 1 = 11, its velocity 1.5 and its
                // displacement 0.04.
                Assert.Equal(new[] { 11f, 1.5f, 0.04f }, new[] { rows[0].Value_A, rows[0].Value_V, rows[0].Value_D });
                // The last record's trailing fields 1 1 1 decode to this band and this status.
                Assert.Equal(new[] { "10-500Hz", "Alarm1" }, new[] { rows[9].FreqBand, rows[9].Alarm_Stat });

                var grid = Ui.Get<DataGridView>(form, "dgv_DataDetail");
                var alarm = new DataGridViewCellFormattingEventArgs(grid.Columns["col_Alarm1"].Index, 0, 4.5f, typeof(string), new DataGridViewCellStyle());
                Ui.Call(form, "Dgv_DataDetail_CellFormatting", grid, alarm);
                // Alarm values are formatted with three decimals and the metric unit in brackets.
                Assert.Equal("4.500(mm/s)", alarm.Value);
                var main = new DataGridViewCellFormattingEventArgs(grid.Columns["col_ValueV"].Index, 0, 1.5f, typeof(string), new DataGridViewCellStyle());
                Ui.Call(form, "Dgv_DataDetail_CellFormatting", grid, main);
                // The velocity 1.5 is below the row's Alarm1 of 4.5, yet the cell is expected to
                // be red; every row of point 1 has the status Alarm1.
                Assert.Equal(Color.Red, main.CellStyle.ForeColor);

                var view = Ui.Get<PlotView>(form, "plotView1");
                // Polled because both plots fill after the load; the spectrum's highest point must
                // lie near 1000 Hz with about the scripted amplitude of 50.
                Assert.True(Ui.Pump(() => view.Model.Series.Count == 1 && Ui.Get<PlotModel>(form, "fftModel").Series.Count == 1));
                Assert.Equal(2048, ((LineSeries)view.Model.Series[0]).Points.Count);
                var peak = ((LineSeries)Ui.Get<PlotModel>(form, "fftModel").Series[0]).Points.OrderByDescending(p => p.Y).First();
                Assert.InRange(peak.X, 990, 1010);
                Assert.InRange(peak.Y, 45, 51);
                // The port is closed before the window is disposed.
                Ui.Get<SerialPort>(form, "serialPort").Close();
            }

            // An empty script has no points, so Load ends with a No Point box.
            using (var line = Meter.Parse("").Start())
            using (var form = Ui.NewForm())
            {
                Connect(form, line.PortName);
                Assert.Equal("Connected！", Ui.NextBox(1));
                Ui.Click(form, "btn_LoadData_Click");
                Assert.Equal("No Point", Ui.NextBox(2));
                Ui.Get<SerialPort>(form, "serialPort").Close();
            }

            // Unit before any point is shown: the loaded rows and the headers are both imperial.
            using (var line = Meter.Parse("point 3\nrecord 5.5 2.25 0.03 3 6 1 1 0 2026-09-29 07:07:07").Start())
            using (var form = Ui.NewForm())
            {
                // Imperial is chosen before connecting, so the records arrive converted.
                Ui.Click(form, "btn_Unit_Click");
                Connect(form, line.PortName);
                Assert.Equal("Connected！", Ui.NextBox(1));
                Ui.Click(form, "btn_LoadData_Click");
                Assert.StartsWith("Fineshed！", Ui.NextBox(2, 60000));
                var grid = Ui.Get<DataGridView>(form, "dgv_DataDetail");
                Assert.Equal(new[] { "Acc.(g)", "Vel.(in/s)", "Disp.(mil)" }, new[] { "col_ValueA", "col_ValueV", "col_ValueD" }.Select(c => grid.Columns[c].HeaderText));
                var row = Ui.Get<System.ComponentModel.BindingList<Form1.DataDetailRow>>(form, "detailRows")[0];
                // 2.25 mm/s × 0.0393701 = 0.088583 in/s, compared to five places.
                Assert.Equal(0.088583, row.Value_V, 5);
                Ui.Get<SerialPort>(form, "serialPort").Close();
                // The unit flag is static and outlives this window, so it is set back to metric
                // here; NewForm also resets it.
                Ui.Click(form, "btn_Unit_Click");
            }
        }

        /// <summary>
        /// Dates from every month's tens (October to December included), the flag byte's codes,
        /// and a record whose month is out of range, which shows the time of decoding.
        /// </summary>
        [Fact]
        public void DecodeFrameReadsRecordFields()
        {
            using (var form = Ui.NewForm())
            {
                // Each time is encoded by Encoding.Record, decoded by DecodeFrame and must come
                // back unchanged, while the other arguments stay fixed.
                foreach (var t in new[] { new DateTime(2026, 12, 31, 23, 59, 59), new DateTime(2030, 10, 10, 10, 20, 30), new DateTime(2099, 9, 9, 9, 9, 9), new DateTime(2000, 1, 1) })
                {
                    var row = (Form1.DataDetailRow)Ui.Call(form, "DecodeFrame", Encoding.Record(1, 2, 3, 4, 5, 2, 3, 3, t));
                    Assert.Equal(t, row.Time);
                    // Original_A keeps the first argument and Alarm2 the fifth; the flag arguments
                    // 2, 3, 3 yield Para 2, this band and a status of three spaces.
                    Assert.Equal(new object[] { 2, "10-10kHz", "   ", 1f, 5f }, new object[] { row.Para, row.FreqBand, row.Alarm_Stat, row.Original_A, row.Alarm2 });
                }

                var bad = Encoding.Record(1, 2, 3, 4, 5, 0, 2, 2, new DateTime(2026, 13 - 10, 1));
                // Setting bit 5 of byte 16 is the only change made, and it gives the out-of-range
                // month named in the summary.
                bad[16] |= 1 << 5;
                var before = DateTime.Now;
                var decoded = (Form1.DataDetailRow)Ui.Call(form, "DecodeFrame", bad);
                // The row's time must lie between just before the call and now.
                Assert.InRange(decoded.Time, before.AddSeconds(-1), DateTime.Now);
                // The flag arguments 0, 2, 2, together with the changed byte, give this band and
                // status.
                Assert.Equal(new[] { "10-1KHz", "Alarm2" }, new[] { decoded.FreqBand, decoded.Alarm_Stat });
            }
        }
    }
}
