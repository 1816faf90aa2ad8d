// Stand-in for OxyPlot.WindowsForms (not served here): the render context that draws
// OxyPlot.Core's models with System.Drawing, for PlotView and PngExporter.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace OxyPlot.WindowsForms
{
    /// <summary>
    /// Draws lines, polygons and text on a Graphics; rectangles and ellipses come from the base
    /// class as polygons.
    /// </summary>
    public class GraphicsRenderContext : ClippingRenderContext
    {
        private readonly Graphics g;

        public GraphicsRenderContext(Graphics graphics)
        {
            g = graphics;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
        }

        public override void DrawLine(IList<ScreenPoint> points, OxyColor stroke, double thickness, EdgeRenderingMode edgeRenderingMode, double[] dashArray, LineJoin lineJoin)
        {
            if (points.Count < 2 || stroke.IsInvisible() || thickness <= 0)
            {
                return;
            }

            g.SmoothingMode = ShouldUseAntiAliasingForLine(edgeRenderingMode, points) ? SmoothingMode.AntiAlias : SmoothingMode.None;
            using (var pen = CreatePen(stroke, thickness, dashArray, lineJoin))
            {
                g.DrawLines(pen, ToPoints(points));
            }
        }

        public override void DrawPolygon(IList<ScreenPoint> points, OxyColor fill, OxyColor stroke, double thickness, EdgeRenderingMode edgeRenderingMode, double[] dashArray, LineJoin lineJoin)
        {
            if (points.Count < 2)
            {
                return;
            }

            g.SmoothingMode = ShouldUseAntiAliasingForLine(edgeRenderingMode, points) ? SmoothingMode.AntiAlias : SmoothingMode.None;
            var pts = ToPoints(points);
            if (fill.IsVisible())
            {
                using (var brush = new SolidBrush(ToColor(fill)))
                {
                    g.FillPolygon(brush, pts);
                }
            }

            if (stroke.IsVisible() && thickness > 0)
            {
                using (var pen = CreatePen(stroke, thickness, dashArray, lineJoin))
                {
                    g.DrawPolygon(pen, pts);
                }
            }
        }

        public override void DrawText(ScreenPoint p, string text, OxyColor fill, string fontFamily, double fontSize, double fontWeight, double rotation, HorizontalAlignment halign, VerticalAlignment valign, OxySize? maxSize)
        {
            if (string.IsNullOrEmpty(text) || fill.IsInvisible())
            {
                return;
            }

            using (var font = CreateFont(fontFamily, fontSize, fontWeight))
            using (var brush = new SolidBrush(ToColor(fill)))
            {
                var size = g.MeasureString(text, font, PointF.Empty, StringFormat.GenericTypographic);
                if (maxSize != null)
                {
                    size.Width = Math.Min(size.Width, (float)maxSize.Value.Width);
                    size.Height = Math.Min(size.Height, (float)maxSize.Value.Height);
                }

                // The text box is placed relative to p by the alignments, then turned about p.
                float dx = halign == HorizontalAlignment.Center ? -size.Width / 2 : halign == HorizontalAlignment.Right ? -size.Width : 0;
                float dy = valign == VerticalAlignment.Middle ? -size.Height / 2 : valign == VerticalAlignment.Bottom ? -size.Height : 0;

                var state = g.Save();
                g.TranslateTransform((float)p.X, (float)p.Y);
                g.RotateTransform((float)rotation);
                g.DrawString(text, font, brush, new RectangleF(dx, dy, size.Width + 1, size.Height + 1), StringFormat.GenericTypographic);
                g.Restore(state);
            }
        }

        public override OxySize MeasureText(string text, string fontFamily, double fontSize, double fontWeight)
        {
            if (string.IsNullOrEmpty(text))
            {
                return OxySize.Empty;
            }

            using (var font = CreateFont(fontFamily, fontSize, fontWeight))
            {
                var size = g.MeasureString(text, font, PointF.Empty, StringFormat.GenericTypographic);
                return new OxySize(size.Width, size.Height);
            }
        }

        protected override void SetClip(OxyRect clippingRectangle)
        {
            g.SetClip(new RectangleF((float)clippingRectangle.Left, (float)clippingRectangle.Top, (float)clippingRectangle.Width, (float)clippingRectangle.Height));
        }

        protected override void ResetClip()
        {
            g.ResetClip();
        }

        private static Font CreateFont(string fontFamily, double fontSize, double fontWeight)
        {
            // OxyPlot sizes fonts in device-independent pixels; an unknown family falls back to
            // the system's sans-serif.
            var style = fontWeight >= 700 ? FontStyle.Bold : FontStyle.Regular;
            return new Font(fontFamily ?? FontFamily.GenericSansSerif.Name, (float)fontSize, style, GraphicsUnit.Pixel);
        }

        private static Pen CreatePen(OxyColor stroke, double thickness, double[] dashArray, LineJoin lineJoin)
        {
            var pen = new Pen(ToColor(stroke), (float)thickness);
            if (dashArray != null && dashArray.Length > 0)
            {
                pen.DashPattern = dashArray.Select(d => (float)Math.Max(d, 0.1)).ToArray();
            }

            pen.LineJoin = lineJoin == LineJoin.Round ? System.Drawing.Drawing2D.LineJoin.Round : lineJoin == LineJoin.Bevel ? System.Drawing.Drawing2D.LineJoin.Bevel : System.Drawing.Drawing2D.LineJoin.Miter;
            return pen;
        }

        private static PointF[] ToPoints(IList<ScreenPoint> points)
        {
            return points.Select(p => new PointF((float)p.X, (float)p.Y)).ToArray();
        }

        private static Color ToColor(OxyColor c)
        {
            return Color.FromArgb(c.A, c.R, c.G, c.B);
        }

        /// <summary>
        /// Fills the target with the model's background, where it sets one, and renders the
        /// model into the given size.
        /// </summary>
        public static void Render(IPlotModel model, Graphics graphics, int width, int height)
        {
            if (model.Background.IsVisible())
            {
                graphics.Clear(ToColor(model.Background));
            }

            lock (((PlotModel)model).SyncRoot)
            {
                // Unlike OxyPlot's PlotView, which updates the model only after it is invalidated
                // and refreshes series data only when asked, this stub updates the model with its
                // data on every repaint and export.
                model.Update(true);
                model.Render(new GraphicsRenderContext(graphics), new OxyRect(0, 0, width, height));
            }
        }
    }
}
