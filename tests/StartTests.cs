/*
 * Starts the program through its non-public Main and checks the main window that appears: the
 * toolbar and progress bar are visible, and the test reads the point list's header, the detail
 * grid's metric headers, the plot's first model and the status text. An Idle handler reads all of
 * this from inside the message loop and then closes the window, which lets the Main call return
 * before the values are asserted.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using A2300;
using OxyPlot;
using OxyPlot.WindowsForms;
using Xunit;

namespace VibrationMeter.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Program.Main opens the main window: toolbar, point list, the detail grid's nine metric
        /// columns, the plot view with the "Wave" model and its two axes, the progress bar and
        /// "Ready".
        /// </summary>
        [Fact]
        public void StartOpensMainWindow()
        {
            Form1 shown = null;
            string[] headers = null;
            PlotModel model = null;
            string status = null;
            bool toolbarAndProgress = false;
            string pointHeader = null;
            EventHandler idle = null;
            // Runs when the loop first goes idle with the window up; it unsubscribes first so
            // later idle events do nothing, then reads the state through reflection.
            idle = (s, e) =>
            {
                Application.Idle -= idle;
                shown = Application.OpenForms.OfType<Form1>().Single();
                headers = Ui.Get<DataGridView>(shown, "dgv_DataDetail").Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText).ToArray();
                model = Ui.Get<PlotView>(shown, "plotView1").Model;
                status = Ui.Get<Label>(shown, "statusLabel").Text;
                toolbarAndProgress = Ui.Get<ProgressBar>(shown, "progressBar1").Visible && Ui.Get<Button>(shown, "btn_LoadData").Visible;
                pointHeader = Ui.Get<DataGridView>(shown, "dgv_FileList").Columns[0].HeaderText;
                // Closing the window is what lets the Invoke call below return.
                shown.Close();
            };
            Application.Idle += idle;

            // Main is non-public and static, so it is found with these binding flags and invoked
            // with no target and no arguments.
            typeof(Form1).Assembly.GetType("A2300.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);

            // A null here means the handler never ran.
            Assert.NotNull(shown);
            Assert.True(toolbarAndProgress);
            Assert.Equal("Point", pointHeader);
            Assert.Equal(new[] { "Serial", "Acc.(m/s²)", "Vel.(mm/s)", "Disp.(mm)", "Alarm1", "Alarm2", "Band", "Stat", "Time" }, headers);
            Assert.Equal("Wave", model.Title);
            Assert.Equal(new[] { "Time(ms)", "Amplitude" }, model.Axes.Select(a => a.Title));
            Assert.Equal("Ready", status);
        }
    }
}
