// Plain stand-in for Microsoft.Office.Interop.Word: Word is a host program and there is no COM
// here. It keeps, in order, what the report puts into a document, and SaveAs2 writes that as
// plain text: each paragraph's text, each table row's cells separated by tabs, and one line per
// picture with the image's pixel size and the size set on the shape. Only the members that the
// program calls.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.Office.Interop.Word
{
    public enum WdAutoFitBehavior
    {
        wdAutoFitFixed = 0,
        wdAutoFitContent = 1,
        wdAutoFitWindow = 2
    }

    public enum WdParagraphAlignment
    {
        wdAlignParagraphLeft = 0,
        wdAlignParagraphCenter = 1,
        wdAlignParagraphRight = 2
    }

    /// <summary>
    /// The word processor; each instance holds its own documents and starts nothing.
    /// </summary>
    public class Application
    {
        public Documents Documents { get; } = new Documents();

        public float CentimetersToPoints(float centimeters)
        {
            return centimeters * 72f / 2.54f;
        }

        public void Quit()
        {
        }
    }

    public class Documents
    {
        public Document Add()
        {
            return new Document();
        }
    }

    /// <summary>
    /// A document as an ordered list of paragraphs and tables.
    /// </summary>
    public class Document
    {
        internal readonly List<object> Items = new List<object>();

        public Document()
        {
            Content = new Range(this, null);
            Tables = new Tables(this);
        }

        public PageSetup PageSetup { get; } = new PageSetup();

        public Range Content { get; }

        public Tables Tables { get; }

        public void SaveAs2(string fileName)
        {
            var lines = new List<string>();
            foreach (var item in Items)
            {
                if (item is Paragraph paragraph)
                {
                    lines.AddRange(paragraph.Range.InlineShapes.Shapes.Select(s => $"[Picture {s.PixelWidth}x{s.PixelHeight} px, shown {s.Width}x{s.Height} pt]"));
                    lines.Add(paragraph.Range.Text);
                }
                else
                {
                    var table = (Table)item;
                    for (int r = 0; r < table.Cells.GetLength(0); r++)
                    {
                        lines.Add(string.Join("\t", Enumerable.Range(0, table.Cells.GetLength(1)).Select(c => table.Cells[r, c].Text)));
                    }
                }
            }

            File.WriteAllLines(fileName, lines);
        }

        public void Close()
        {
        }
    }

    public class PageSetup
    {
        public float TopMargin { get; set; }

        public float BottomMargin { get; set; }

        public float LeftMargin { get; set; }

        public float RightMargin { get; set; }
    }

    public class Paragraphs
    {
        private readonly Document document;

        internal Paragraphs(Document document)
        {
            this.document = document;
        }

        /// <summary>
        /// Appends an empty paragraph at the end of the document.
        /// </summary>
        public Paragraph Add()
        {
            var paragraph = new Paragraph();
            paragraph.Range = new Range(document, paragraph);
            document.Items.Add(paragraph);
            return paragraph;
        }
    }

    public class Paragraph
    {
        public Range Range { get; internal set; }
    }

    /// <summary>
    /// A paragraph's or a cell's text with its formatting and pictures; the document's Content
    /// range hands out new paragraphs.
    /// </summary>
    public class Range
    {
        private readonly Document document;
        private readonly Paragraph paragraph;

        internal Range(Document document, Paragraph paragraph)
        {
            this.document = document;
            this.paragraph = paragraph;
        }

        public string Text { get; set; } = "";

        public Font Font { get; } = new Font();

        public ParagraphFormat ParagraphFormat { get; } = new ParagraphFormat();

        public InlineShapes InlineShapes { get; } = new InlineShapes();

        public Paragraphs Paragraphs
        {
            get { return new Paragraphs(document); }
        }

        /// <summary>
        /// Puts a new empty paragraph right after this range's paragraph.
        /// </summary>
        public void InsertParagraphAfter()
        {
            var next = new Paragraph();
            next.Range = new Range(document, next);
            int at = document.Items.IndexOf(paragraph);
            document.Items.Insert(at < 0 ? document.Items.Count : at + 1, next);
        }
    }

    public class Font
    {
        public float Size { get; set; }

        public int Bold { get; set; }
    }

    public class ParagraphFormat
    {
        public WdParagraphAlignment Alignment { get; set; }
    }

    public class InlineShapes
    {
        internal readonly List<InlineShape> Shapes = new List<InlineShape>();

        /// <summary>
        /// Reads the picture's pixel size now, since the caller may delete the file before the
        /// document is saved.
        /// </summary>
        public InlineShape AddPicture(string fileName)
        {
            using (var image = System.Drawing.Image.FromFile(fileName))
            {
                var shape = new InlineShape { PixelWidth = image.Width, PixelHeight = image.Height, Width = image.Width, Height = image.Height };
                Shapes.Add(shape);
                return shape;
            }
        }
    }

    public class InlineShape
    {
        internal int PixelWidth;
        internal int PixelHeight;

        public float Width { get; set; }

        public float Height { get; set; }
    }

    public class Tables
    {
        private readonly Document document;

        internal Tables(Document document)
        {
            this.document = document;
        }

        /// <summary>
        /// Adds a table of empty cells in place of the range's paragraph.
        /// </summary>
        public Table Add(Range range, int numRows, int numColumns)
        {
            var table = new Table(document, numRows, numColumns);
            int at = document.Items.FindIndex(i => (i as Paragraph)?.Range == range);
            if (at < 0)
            {
                document.Items.Add(table);
            }
            else
            {
                document.Items[at] = table;
            }

            return table;
        }
    }

    public class Table
    {
        internal readonly Range[,] Cells;

        internal Table(Document document, int rows, int columns)
        {
            Cells = new Range[rows, columns];
            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < columns; c++)
                {
                    Cells[r, c] = new Range(document, null);
                }
            }

            Range = new Range(document, null);
        }

        public Borders Borders { get; } = new Borders();

        public Range Range { get; }

        /// <summary>
        /// The cell at a 1-based row and column.
        /// </summary>
        public Cell Cell(int row, int column)
        {
            return new Cell { Range = Cells[row - 1, column - 1] };
        }

        public void AutoFitBehavior(WdAutoFitBehavior behavior)
        {
        }
    }

    public class Cell
    {
        public Range Range { get; internal set; }
    }

    public class Borders
    {
        public int Enable { get; set; }
    }
}
