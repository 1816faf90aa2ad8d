// Stand-in for OxyPlot.WindowsForms (not served here): a control that draws its PlotModel with
// System.Drawing. Only the members that the program calls; no panning, zooming or tracker.
using System.Drawing;
using System.Windows.Forms;

namespace OxyPlot.WindowsForms
{
    /// <summary>
    /// Shows a PlotModel filling the control, drawn again whenever the model is set or the
    /// control is refreshed.
    /// </summary>
    public class PlotView : Control
    {
        private PlotModel model;

        public PlotView()
        {
            BackColor = Color.White;
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
        }

        /// <summary>
        /// The model shown. Like any control's property, it is set on the UI thread.
        /// </summary>
        public PlotModel Model
        {
            get
            {
                return model;
            }

            set
            {
                model = value;
                Invalidate();
            }
        }

        public Cursor PanCursor { get; set; }

        public Cursor ZoomHorizontalCursor { get; set; }

        public Cursor ZoomRectangleCursor { get; set; }

        public Cursor ZoomVerticalCursor { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.Clear(BackColor);
            var current = model;
            if (current != null && Width > 0 && Height > 0)
            {
                GraphicsRenderContext.Render(current, e.Graphics, Width, Height);
            }
        }
    }
}
