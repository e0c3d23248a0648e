// Stand-in for the ReoGrid WPF package (unvell.ReoGrid), which is not served here: colours,
// geometry, the drawing context the cell bodies paint with (over a WPF DrawingContext), floating
// images and rich text. Sizes are in pixels (WPF device-independent units).
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using unvell.ReoGrid.Graphics;
using Point = unvell.ReoGrid.Graphics.Point;

namespace unvell.ReoGrid.Graphics
{
    public readonly struct SolidColor
    {
        public SolidColor(byte r, byte g, byte b) : this(r, g, b, 255) { }

        // Alpha comes last: TabletCell's new SolidColor(0, 0, 0, 2) is a nearly transparent black.
        public SolidColor(byte r, byte g, byte b, byte a) => (R, G, B, A) = (r, g, b, a);

        public byte A { get; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }

        public static SolidColor White => new(255, 255, 255);
        public static SolidColor Black => new(0, 0, 0);

        public static SolidColor FromArgb(byte a, byte r, byte g, byte b) => new(r, g, b, a);

        public static SolidColor FromArgb(byte r, byte g, byte b) => new(r, g, b);

        internal SolidColorBrush ToBrush() => new(Color.FromArgb(A, R, G, B));
    }

    public readonly struct Point
    {
        public Point(double x, double y) => (X, Y) = (x, y);

        public double X { get; }
        public double Y { get; }
    }

    public readonly struct Rectangle
    {
        public Rectangle(double x, double y, double width, double height) => (X, Y, Width, Height) = (x, y, width, height);

        public double X { get; }
        public double Y { get; }
        public double Width { get; }
        public double Height { get; }
        public double Left => X;
        public double Top => Y;
        public double Right => X + Width;
        public Point Location => new(X, Y);

        public bool Contains(Point p) => p.X >= X && p.X < Right && p.Y >= Y && p.Y < Y + Height;

        internal Rect ToRect() => new(X, Y, Math.Max(0, Width), Math.Max(0, Height));
    }
}

namespace unvell.ReoGrid.Rendering
{
    // What a body paints with, in the coordinates of its cell (or header).
    public sealed class CellDrawingContext
    {
        private readonly Cell cell;

        internal CellDrawingContext(DrawingContext dc, Cell cell) => (Graphics, this.cell) = (new GraphicsContext(dc), cell);

        public GraphicsContext Graphics { get; }

        // Draws the cell's display text with the cell's style, inside its padding and indent.
        public void DrawCellText()
        {
            if (cell == null) return;
            // The text is always drawn in black, because this stub's cell style keeps no text
            // colour; the package paints it in the cell's text colour.
            var s = cell.Style;
            var b = cell.Bounds;
            double left = s.Padding.Left + s.Indent * cell.Worksheet.IndentSize;
            var rect = new Rectangle(b.X + left, b.Y + s.Padding.Top,
                b.Width - left - s.Padding.Right, b.Height - s.Padding.Top - s.Padding.Bottom);
            var typeface = new Typeface(new FontFamily(s.FontName ?? "Segoe UI"),
                s.Italic ? FontStyles.Italic : FontStyles.Normal, s.Bold ? FontWeights.Bold : FontWeights.Normal, FontStretches.Normal);
            Graphics.DrawText(cell.DisplayText, typeface, s.FontSize > 0 ? s.FontSize : 9, SolidColor.Black, rect,
                s.HAlign, s.VAlign, s.TextWrap != TextWrapMode.NoWrap);
        }
    }

    public sealed class GraphicsContext
    {
        internal GraphicsContext(DrawingContext dc) => PlatformGraphics = dc;

        public DrawingContext PlatformGraphics { get; }

        public void DrawAndFillRectangle(Rectangle rect, SolidColor lineColor, SolidColor fillColor) =>
            PlatformGraphics.DrawRectangle(fillColor.ToBrush(), new Pen(lineColor.ToBrush(), 1), rect.ToRect());

        // size is in points.
        public void DrawText(string text, string fontName, float size, SolidColor color, Rectangle rect,
            ReoGridHorAlign halign, ReoGridVerAlign valign) =>
            DrawText(text, new Typeface(fontName), size, color, rect, halign, valign, false);

        internal void DrawText(string text, Typeface typeface, double size, SolidColor color, Rectangle rect,
            ReoGridHorAlign halign, ReoGridVerAlign valign, bool wrap)
        {
            if (string.IsNullOrEmpty(text) || rect.Width <= 0 || rect.Height <= 0) return;
            var ft = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface,
                size * 96 / 72, color.ToBrush(), 1.0)
            {
                MaxTextWidth = rect.Width,
                MaxTextHeight = rect.Height,
                TextAlignment = halign switch
                {
                    ReoGridHorAlign.Center => TextAlignment.Center,
                    ReoGridHorAlign.Right => TextAlignment.Right,
                    _ => TextAlignment.Left,
                },
                Trimming = TextTrimming.CharacterEllipsis,
            };
            if (!wrap) ft.MaxLineCount = 1;
            double y = valign switch
            {
                ReoGridVerAlign.Top => rect.Y,
                ReoGridVerAlign.Middle => rect.Y + (rect.Height - ft.Height) / 2,
                _ => rect.Y + rect.Height - ft.Height,
            };
            PlatformGraphics.DrawText(ft, new System.Windows.Point(rect.X, Math.Max(rect.Y, y)));
        }
    }
}

namespace unvell.ReoGrid.Drawing
{
    // A picture floating over the sheet; Location is from the top-left corner of the cells.
    public class ImageObject
    {
        public ImageObject(ImageSource image) => (Image, Width, Height) = (image, image.Width, image.Height);

        internal ImageSource Image { get; }
        public Point Location { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        // Hidden on screen; it is still saved with the sheet.
        public bool Visible { get; set; } = true;
    }

    // Text in regular and italic runs; ToString gives the plain text.
    public sealed class RichText
    {
        internal readonly List<(string Text, bool Italic)> runs = new();

        public string DefaultFontName { get; set; }
        public float DefaultFontSize { get; set; }
        public double DefaultParagraphSpacing { get; set; }
        public double DefaultLineHeight { get; set; }
        public ReoGridVerAlign VerticalAlignment { get; set; }
        public TextWrapMode TextWrap { get; set; }

        public RichText Regular(string text) => Add(text, false);

        public RichText Italic(string text) => Add(text, true);

        public RichText NewLine() => Add("\n", false);

        private RichText Add(string text, bool italic)
        {
            runs.Add((text, italic));
            return this;
        }

        public override string ToString() => string.Concat(runs.Select(r => r.Text));
    }
}
