// Stand-in for the DevExpress printing system, a renderer that is not rebuilt here: a link's document is plain
// text (its header areas, then the component's content as shown, then its footer area), previewed in a window and
// exported as tab-separated text whatever the file's extension. Only the members that frmPivotReport calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Drawing;
using DevExpress.Drawing.Printing;
using DevExpress.XtraPrinting;

namespace DevExpress.Drawing
{
    /// <summary>
    /// Mimics the DevExpress printing classes with plain text: a link's document is the lines drawn
    /// in its header events, then the printable control's lines (or, for a composite link, those of
    /// each child link), then the footer lines. That document is shown in a read-only text box or
    /// written unchanged by every ExportTo method.
    /// </summary>
    public enum DXStringAlignment { Near, Center, Far }
}

namespace DevExpress.Drawing.Printing
{
    public enum DXPaperKind { Letter, A4 }
}

namespace DevExpress.XtraPrinting
{
    // What a control prints: its content as lines of tab-separated text.
    internal interface ITextDocument
    {
        IEnumerable<string> GetLines();
    }

    public enum BorderSide { None }

    public enum PageInfo { None, NumberOfTotal }

    public class BrickStringFormat
    {
        public BrickStringFormat(DXStringAlignment alignment)
        {
        }
    }

    public class TextBrick
    {
        public Font Font { get; set; }
        public BrickStringFormat StringFormat { get; set; }
    }

    public class BrickGraphics
    {
        internal readonly List<string> Lines = new List<string>();

        public TextBrick DrawString(string text, Color foreColor, RectangleF rect, BorderSide sides)
        {
            Lines.AddRange(text.Split(new[] { Environment.NewLine }, StringSplitOptions.None));
            return new TextBrick();
        }

        // The text document is a single page.
        public TextBrick DrawPageInfo(PageInfo pageInfo, string format, Color foreColor, RectangleF rect, BorderSide sides)
        {
            return DrawString(string.Format(format, 1, 1), foreColor, rect, sides);
        }
    }

    public class CreateAreaEventArgs : EventArgs
    {
        public BrickGraphics Graph { get; } = new BrickGraphics();
    }

    public delegate void CreateAreaEventHandler(object sender, CreateAreaEventArgs e);

    public class PrintingDocument
    {
        public int AutoFitToPagesWidth { get; set; }
    }

    public class PrintingSystem : Component
    {
        public PrintingDocument Document { get; } = new PrintingDocument();
    }

    public class Link : Component
    {
        public Link()
            : this(new PrintingSystem())
        {
        }

        public Link(PrintingSystem printingSystem)
        {
            PrintingSystem = printingSystem;
        }

        public event CreateAreaEventHandler CreateMarginalHeaderArea;
        public event CreateAreaEventHandler CreateReportHeaderArea;
        public event CreateAreaEventHandler CreateMarginalFooterArea;

        public PrintingSystem PrintingSystem { get; }

        public void ExportToXls(string filePath)
        {
            Export(filePath);
        }

        public void ExportToXlsx(string filePath)
        {
            Export(filePath);
        }

        public void ExportToRtf(string filePath)
        {
            Export(filePath);
        }

        public void ExportToPdf(string filePath)
        {
            Export(filePath);
        }

        public void ExportToHtml(string filePath)
        {
            Export(filePath);
        }

        public void ExportToMht(string filePath)
        {
            Export(filePath);
        }

        public void ShowPreviewDialog()
        {
            using (Form preview = new Form { Text = "Preview", Size = new Size(1000, 600), StartPosition = FormStartPosition.CenterParent })
            {
                preview.Controls.Add(new TextBox
                {
                    Multiline = true,
                    ReadOnly = true,
                    WordWrap = false,
                    ScrollBars = ScrollBars.Both,
                    Dock = DockStyle.Fill,
                    Font = new Font(FontFamily.GenericMonospace, 9),
                    Text = string.Join(Environment.NewLine, CreateDocument())
                });
                preview.ShowDialog();
            }
        }

        internal virtual IEnumerable<string> Content()
        {
            return Enumerable.Empty<string>();
        }

        private List<string> CreateDocument()
        {
            List<string> lines = new List<string>();
            CreateArea(CreateMarginalHeaderArea, lines);
            CreateArea(CreateReportHeaderArea, lines);
            lines.AddRange(Content());
            CreateArea(CreateMarginalFooterArea, lines);
            return lines;
        }

        private void CreateArea(CreateAreaEventHandler handler, List<string> lines)
        {
            CreateAreaEventArgs e = new CreateAreaEventArgs();
            handler?.Invoke(this, e);
            lines.AddRange(e.Graph.Lines);
        }

        /// <summary>
        /// Every export writes these same text lines, while DevExpress writes a file in the named
        /// format.
        /// </summary>
        private void Export(string filePath)
        {
            File.WriteAllLines(filePath, CreateDocument());
        }
    }

    public class PrintableComponentLink : Link
    {
        public PrintableComponentLink()
        {
        }

        public PrintableComponentLink(PrintingSystem printingSystem)
            : base(printingSystem)
        {
        }

        public IComponent Component { get; set; }

        internal override IEnumerable<string> Content()
        {
            return (Component as ITextDocument)?.GetLines() ?? Enumerable.Empty<string>();
        }
    }
}

namespace DevExpress.XtraPrintingLinks
{
    public class CompositeLink : Link
    {
        public CompositeLink(PrintingSystem printingSystem)
            : base(printingSystem)
        {
        }

        public List<Link> Links { get; } = new List<Link>();
        /// <summary>
        /// Page setup is only stored here, not applied to any output.
        /// </summary>
        public bool Landscape { get; set; }
        public DXPaperKind PaperKind { get; set; }
        public Margins Margins { get; } = new Margins();

        internal override IEnumerable<string> Content()
        {
            return Links.SelectMany(link => link.Content());
        }
    }
}
