// Stand-in for the ReoGrid WPF package (unvell.ReoGrid), which is not served here: cells with
// their data, display text, body and style, the range styles and borders, data formats and the
// cell and range event arguments.
using System.Globalization;
using unvell.ReoGrid.CellTypes;
using unvell.ReoGrid.DataFormat;
using unvell.ReoGrid.Graphics;

namespace unvell.ReoGrid
{
    public sealed class Cell
    {
        private readonly RowHeader row;
        private readonly ColumnHeader col;
        private ICellBody body;
        internal object data;
        internal CellStyle style;
        internal int mergeRows = 1, mergeCols = 1;
        internal CellDataFormatFlag dataFormat;
        internal object dataFormatArgs;
        internal readonly Dictionary<BorderPositions, RangeBorderStyle> borders = new();

        internal Cell(Worksheet worksheet, RowHeader row, ColumnHeader col) => (Worksheet, this.row, this.col) = (worksheet, row, col);

        public Worksheet Worksheet { get; }
        public int Row => row.Index;
        public int Column => col.Index;

        // Setting the data raises the worksheet's CellDataChanged.
        public object Data
        {
            get => data;
            set
            {
                data = value;
                Worksheet.RaiseCellDataChanged(this);
            }
        }

        public string DisplayText => data switch
        {
            null => string.Empty,
            string s => s,
            DateTime d => d.ToShortDateString(),
            IFormattable f when dataFormat == CellDataFormatFlag.Number && dataFormatArgs is NumberDataFormatter.NumberFormatArgs args
                => f.ToString("F" + args.DecimalPlaces, CultureInfo.CurrentCulture),
            IFormattable f => f.ToString(null, CultureInfo.CurrentCulture),
            _ => data.ToString(), // RichText gives its plain text
        };

        public ICellBody Body
        {
            get => body;
            set
            {
                body = value;
                value?.OnSetup(this);
            }
        }

        // Starts as a copy of the style of the entire range.
        public CellStyle Style => style ??= Worksheet.rootStyle.Clone();

        public T GetData<T>()
        {
            if (data is T value) return value;
            try
            {
                return data is IConvertible ? (T)Convert.ChangeType(data, typeof(T), CultureInfo.CurrentCulture) : default;
            }
            catch (Exception e) when (e is InvalidCastException or FormatException or OverflowException)
            {
                return default;
            }
        }

        // The cell's own area, with (0, 0) at its top-left corner; a merged cell spans its range.
        internal Rectangle Bounds
        {
            get
            {
                var b = Worksheet.GetRangePhysicsBounds(new RangePosition(Row, Column, mergeRows, mergeCols));
                return new Rectangle(0, 0, b.Width, b.Height);
            }
        }
    }

    public sealed class CellStyle
    {
        internal string FontName;
        internal PaddingValue Padding;
        internal ushort Indent;

        public float FontSize { get; set; }
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public bool Underline { get; set; }
        public ReoGridHorAlign HAlign { get; set; }
        public ReoGridVerAlign VAlign { get; set; }
        public TextWrapMode TextWrap { get; set; }
        // Transparent (no fill) by default.
        public SolidColor BackColor { get; set; }

        internal CellStyle Clone() => (CellStyle)MemberwiseClone();
    }

    // A style for a range: only the properties named in Flag are applied.
    public sealed class WorksheetRangeStyle
    {
        public PlainStyleFlag Flag { get; set; }
        public string FontName { get; set; }
        public float FontSize { get; set; }
        public ReoGridHorAlign HAlign { get; set; }
        public ReoGridVerAlign VAlign { get; set; }
        public PaddingValue Padding { get; set; }
        // In steps of Worksheet.IndentSize.
        public ushort Indent { get; set; }

        internal void ApplyTo(CellStyle s)
        {
            if (Flag.HasFlag(PlainStyleFlag.FontName)) s.FontName = FontName;
            if (Flag.HasFlag(PlainStyleFlag.FontSize)) s.FontSize = FontSize;
            if (Flag.HasFlag(PlainStyleFlag.HorizontalAlign)) s.HAlign = HAlign;
            if (Flag.HasFlag(PlainStyleFlag.VerticalAlign)) s.VAlign = VAlign;
            if (Flag.HasFlag(PlainStyleFlag.Padding)) s.Padding = Padding;
            if (Flag.HasFlag(PlainStyleFlag.Indent)) s.Indent = Indent;
        }
    }

    [Flags]
    public enum PlainStyleFlag
    {
        FontName = 0x1,
        FontSize = 0x2,
        HorizontalAlign = 0x4,
        VerticalAlign = 0x8,
        Padding = 0x10,
        Indent = 0x20,
    }

    // Space inside the cell around its text, in pixels.
    public readonly struct PaddingValue
    {
        public PaddingValue(float top, float bottom, float left, float right) => (Top, Bottom, Left, Right) = (top, bottom, left, right);

        internal float Top { get; }
        internal float Bottom { get; }
        internal float Left { get; }
        internal float Right { get; }
    }

    // General: as the data suggests (text left, numbers right; bottom).
    public enum ReoGridHorAlign { General, Left, Center, Right }

    public enum ReoGridVerAlign { General, Top, Middle, Bottom }

    public enum TextWrapMode { NoWrap, WordBreak }

    public struct RangeBorderStyle
    {
        public SolidColor Color { get; set; }
        public BorderLineStyle Style { get; set; }
    }

    public enum BorderLineStyle { Solid, Dotted }

    [Flags]
    public enum BorderPositions
    {
        Top = 0x1,
        Bottom = 0x2,
        Left = 0x4,
        Right = 0x8,
        InsideHorizontal = 0x10,
        InsideVertical = 0x20,
        Outside = Top | Bottom | Left | Right,
        All = Outside | InsideHorizontal | InsideVertical,
    }
}

namespace unvell.ReoGrid.DataFormat
{
    public enum CellDataFormatFlag { General, Number }

    public static class NumberDataFormatter
    {
        // Numbers are shown with this many decimal places.
        public sealed class NumberFormatArgs
        {
            public int DecimalPlaces { get; set; } = 2;
        }
    }
}

namespace unvell.ReoGrid.Events
{
    public class CellEventArgs : EventArgs
    {
        public CellEventArgs(Cell cell) => Cell = cell;

        public Cell Cell { get; }
    }

    public class CellMouseEventArgs : CellEventArgs
    {
        internal CellMouseEventArgs(Cell cell, Point relativePosition) : base(cell) => RelativePosition = relativePosition;

        // Relative to the cell's top-left corner, as CellBody.Bounds is.
        public Point RelativePosition { get; }
    }

    public class RangeEventArgs : EventArgs
    {
        internal RangeEventArgs(RangePosition range) => Range = range;

        public RangePosition Range { get; }
    }
}
