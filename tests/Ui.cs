using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using A2300;
using MeterStandIn;

namespace VibrationMeter.Tests
{
    /// <summary>
    /// Drives the program from a test: its private members by reflection, the message loop, and
    /// the modal boxes that its handlers open (each box's text is kept, and the box answered).
    /// </summary>
    internal static class Ui
    {
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        /// <summary>The texts of the message boxes shown since NewForm, in order.</summary>
        public static readonly List<string> Boxes = new List<string>();

        /// <summary>How message boxes are answered.</summary>
        public static DialogResult BoxAnswer = DialogResult.OK;

        /// <summary>Called once for each other modal form that opens.</summary>
        public static Action<Form> OnDialog;

        /// <summary>
        /// A shown main window in metric, with the trend back at its start, and a timer on this
        /// thread that answers modal forms.
        /// </summary>
        public static Form1 NewForm()
        {
            SetStatic(typeof(Form1), "isMetric", true);
            SetStatic(typeof(Form1), "trendPhysicalIndex", 0);
            Boxes.Clear();
            BoxAnswer = DialogResult.OK;
            OnDialog = null;
            var form = new Form1();
            form.Show();
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            var handled = new HashSet<Form>();
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (var f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && handled.Add(f)).ToList())
                {
                    if (f.GetType().Name == "MessageBoxForm")
                    {
                        Boxes.Add((string)f.GetType().GetField("msgbox_text", Any).GetValue(f));
                        f.DialogResult = BoxAnswer;
                    }
                    else
                    {
                        OnDialog?.Invoke(f);
                    }
                }
            };
            timer.Start();
            form.Disposed += (s, e) => timer.Dispose();
            return form;
        }

        public static object Call(object target, string name, params object[] args)
        {
            var type = target as Type ?? target.GetType();
            var method = type.GetMethods(Any).Single(m => m.Name == name && m.GetParameters().Length == args.Length);
            try
            {
                return method.Invoke(target is Type ? null : target, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        /// <summary>Clicks a handler (Form1's or another form's) with empty event data.</summary>
        public static void Click(object form, string handler)
        {
            Call(form, handler, form, EventArgs.Empty);
        }

        public static T Get<T>(object target, string name)
        {
            var type = target as Type ?? target.GetType();
            var field = type.GetField(name, Any);
            return (T)(field != null ? field.GetValue(target is Type ? null : target) : type.GetProperty(name, Any).GetValue(target));
        }

        public static void SetStatic(Type type, string name, object value)
        {
            type.GetField(name, Any).SetValue(null, value);
        }

        /// <summary>Processes messages until the condition holds; false when time runs out.</summary>
        public static bool Pump(Func<bool> until, int timeoutMs = 10000)
        {
            var end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!until())
            {
                if (DateTime.Now > end)
                {
                    return false;
                }

                Application.DoEvents();
                Thread.Sleep(10);
            }

            Application.DoEvents();
            return true;
        }

        /// <summary>Pumps until a message box has been answered and returns its text.</summary>
        public static string NextBox(int count, int timeoutMs = 10000)
        {
            Assert(Pump(() => Boxes.Count >= count, timeoutMs), "no message box appeared");
            return Boxes[count - 1];
        }

        private static void Assert(bool condition, string message)
        {
            if (!condition)
            {
                throw new Xunit.Sdk.XunitException(message);
            }
        }
    }

    /// <summary>
    /// Measured data made from chosen values, encoded as the meter does, and written as a
    /// history file in the format that SaveDataToBin writes and LoadDataFromBin reads.
    /// </summary>
    internal static class TestData
    {
        public static readonly DateTime[] Times =
        {
            new DateTime(2026, 10, 3, 8, 15, 42), new DateTime(2026, 11, 17, 9, 20, 5), new DateTime(2026, 12, 31, 23, 59, 59),
        };

        /// <summary>
        /// Point 3: three velocity records and a 25000 Hz acceleration wave (1000 Hz at 50, 3000 Hz
        /// at 20); point 7: two displacement records and a 1250 Hz displacement wave (25 Hz at
        /// 0.08 mm); point 9: nothing.
        /// </summary>
        public static string WriteHistory(string path)
        {
            var points = new List<(byte, List<byte[]>, List<byte[]>)>
            {
                (3, Times.Select((t, i) => Encoding.Record(12.5f + i, 3.2f + i, 0.045f, 4.5f, 7.1f, 1, 1, i, t)).ToList(), Encoding.Wave(0, 3, new[] { (1000.0, 50.0), (3000.0, 20.0) })),
                (7, Times.Take(2).Select(t => Encoding.Record(2.1f, 1.5f, 0.08f, 0.1f, 0.15f, 2, 0, 0, t)).ToList(), Encoding.Wave(2, 1, new[] { (25.0, 0.08) })),
                (9, new List<byte[]>(), new List<byte[]>()),
            };
            using (var w = new BinaryWriter(File.Create(path)))
            {
                w.Write(0x56494244);
                w.Write((byte)1);
                w.Write(DateTime.Now.ToBinary());
                w.Write(points.Count);
                foreach (var (id, records, wave) in points)
                {
                    w.Write(id);
                    w.Write(records.Count);
                    w.Write(wave.Count);
                    records.ForEach(w.Write);
                    wave.ForEach(segment => { w.Write(segment.Length); w.Write(segment); });
                }
            }

            return path;
        }

        /// <summary>A main window showing the history file's data.</summary>
        public static Form1 LoadedForm()
        {
            var form = Ui.NewForm();
            Ui.Call(form, "LoadDataFromBin", WriteHistory(Path.GetTempFileName()));
            return form;
        }
    }
}
