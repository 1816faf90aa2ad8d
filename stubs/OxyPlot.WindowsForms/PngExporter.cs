// Stand-in for OxyPlot.WindowsForms (not served here): writes a PlotModel as a PNG of the
// given size, drawn with System.Drawing.
using System.Drawing;
using System.IO;

namespace OxyPlot.WindowsForms
{
    /// <summary>
    /// Renders a model into a Width × Height bitmap and saves it as PNG.
    /// </summary>
    public class PngExporter
    {
        public int Width { get; set; } = 700;

        public int Height { get; set; } = 400;

        public void Export(IPlotModel model, Stream stream)
        {
            using (var bitmap = new Bitmap(Width, Height))
            {
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    GraphicsRenderContext.Render(model, graphics, Width, Height);
                }

                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
            }
        }
    }
}
