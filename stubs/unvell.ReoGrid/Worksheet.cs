// Stand-in for the ReoGrid WPF package (unvell.ReoGrid), which is not served here: a worksheet
// that really keeps its cells, row and column headers, settings, merges, borders, page breaks,
// floating images and selection, and raises the data and clipboard events the project listens to.
using System.Windows;
using unvell.ReoGrid.Actions;
using unvell.ReoGrid.CellTypes;
using unvell.ReoGrid.DataFormat;
using unvell.ReoGrid.Drawing;
using unvell.ReoGrid.Events;
using unvell.ReoGrid.Graphics;

namespace unvell.ReoGrid
{
    /// <summary>
    /// RowCount and ColumnCount can only be read in this stub, while in ReoGrid both can also be
    /// set, which resizes the sheet as SetRows and SetCols do.
    /// </summary>
    public sealed class Worksheet
    {
        internal readonly List<RowHeader> rows = new();
        internal readonly List<ColumnHeader> cols = new();
        internal readonly SortedSet<int> pageBreakRows = new();
        internal readonly Stack<SetRangeDataAction> undoStack = new();
        // The style of the entire range: new cells start from it.
        internal readonly CellStyle rootStyle = new();
        internal ReoGridControl control;
        private WorksheetSettings settings;
        private RangePosition selectionRange = new(0, 0, 1, 1);
        // Height of the column header row in pixels; ReoGridResultsBehavior sets it by reflection.
        private ushort colHeaderHeight = 20;

        internal Worksheet(int rows, int cols)
        {
            Cells = new CellCollection(this);
            SetRows(rows);
            SetCols(cols);
        }

        public event EventHandler<CellEventArgs> CellDataChanged;
        public event EventHandler<RangeEventArgs> RangeDataChanged;
        public event EventHandler<RangeEventArgs> SelectionRangeChanged;
        public event EventHandler<RangeEventArgs> AfterCopy;
        public event EventHandler<RangeEventArgs> BeforeCut;
        public event EventHandler<RangeEventArgs> AfterCut;

        public CellCollection Cells { get; }
        public IReadOnlyList<RowHeader> RowHeaders => rows;
        public IReadOnlyList<ColumnHeader> ColumnHeaders => cols;
        public int Rows => rows.Count;
        public int Columns => cols.Count;
        public int RowCount => rows.Count;
        public int ColumnCount => cols.Count;
        public ICollection<ImageObject> FloatingObjects { get; } = new List<ImageObject>();
        public WorksheetSelectionStyle SelectionStyle { get; set; }
        // Pixels per indent step (see WorksheetRangeStyle.Indent).
        public float IndentSize { get; set; } = 8;
        internal ushort ColumnHeaderHeight => colHeaderHeight;

        // Sets the body of a cell.
        public ICellBody this[int row, int col]
        {
            get => Cells[row, col].Body;
            set => Cells[row, col].Body = value;
        }

        public RangePosition SelectionRange
        {
            get => selectionRange;
            set
            {
                selectionRange = value;
                SelectionRangeChanged?.Invoke(this, new RangeEventArgs(value));
            }
        }

        public void SetSettings(WorksheetSettings flags, bool value) =>
            settings = value ? settings | flags : settings & ~flags;

        // Nothing is drawn by the stand-in; the control is only asked to repaint.
        public void RequestInvalidate() => control?.InvalidateVisual();

        #region Rows and columns

        public void SetRows(int count)
        {
            if (count > rows.Count) InsertRows(rows.Count, count - rows.Count);
            else DeleteRows(count, rows.Count - count);
        }

        public void SetCols(int count)
        {
            if (count > cols.Count) InsertColumns(cols.Count, count - cols.Count);
            else DeleteColumns(count, cols.Count - count);
        }

        public void AppendRows(int count) => InsertRows(rows.Count, count);

        public void AppendColumns(int count) => InsertColumns(cols.Count, count);

        // Cells belong to their row and column headers, so they shift with them.
        public void InsertRows(int row, int count)
        {
            rows.InsertRange(row, Enumerable.Range(0, count).Select(_ => new RowHeader()));
            Renumber();
        }

        private void InsertColumns(int col, int count)
        {
            cols.InsertRange(col, Enumerable.Range(0, count).Select(_ => new ColumnHeader(this)));
            Renumber();
        }

        public void DeleteRows(int row, int count)
        {
            rows.RemoveRange(row, count);
            Renumber();
        }

        public void DeleteColumns(int col, int count)
        {
            foreach (var header in cols.GetRange(col, count))
                foreach (var r in rows)
                    r.cells.Remove(header);
            cols.RemoveRange(col, count);
            Renumber();
        }

        private void Renumber()
        {
            for (int i = 0; i < rows.Count; i++) rows[i].Index = i;
            for (int i = 0; i < cols.Count; i++) cols[i].Index = i;
        }

        public void SetRowsHeight(int row, int count, ushort height)
        {
            for (int i = row; i < row + count; i++) rows[i].Height = height;
        }

        public void SetColumnsWidth(int col, int count, ushort width)
        {
            for (int i = col; i < col + count; i++) cols[i].Width = width;
        }

        // In pixels from the top-left corner of the cells, from the column widths and row heights.
        public Rectangle GetRangePhysicsBounds(RangePosition range)
        {
            range = FixRange(range);
            return new Rectangle(
                cols.Take(range.Col).Sum(c => c.Width), rows.Take(range.Row).Sum(r => r.Height),
                cols.Skip(range.Col).Take(range.Cols).Sum(c => c.Width), rows.Skip(range.Row).Take(range.Rows).Sum(r => r.Height));
        }

        // The page breaks before the given row.
        public void InsertRowPageBreak(int row, bool refresh = true) => pageBreakRows.Add(row);

        #endregion

        #region Cells and ranges

        internal Cell GetCell(int row, int col)
        {
            RowHeader r = rows[row];
            ColumnHeader c = cols[col];
            if (!r.cells.TryGetValue(c, out var cell))
            {
                r.cells[c] = cell = new Cell(this, r, c);
                if (c.DefaultCellBody != null)
                    cell.Body = (ICellBody)Activator.CreateInstance(c.DefaultCellBody);
            }
            return cell;
        }

        internal Cell FindCell(int row, int col) => rows[row].cells.GetValueOrDefault(cols[col]);

        // Resolves EntireRange and clips the range to the sheet.
        internal RangePosition FixRange(RangePosition r)
        {
            int row = Math.Min(r.Row, rows.Count), col = Math.Min(r.Col, cols.Count);
            return new RangePosition(row, col,
                r.Rows < 0 ? rows.Count - row : Math.Min(r.Rows, rows.Count - row),
                r.Cols < 0 ? cols.Count - col : Math.Min(r.Cols, cols.Count - col));
        }

        private IEnumerable<Cell> CellsIn(RangePosition range)
        {
            range = FixRange(range);
            for (int r = range.Row; r <= range.EndRow; r++)
                for (int c = range.Col; c <= range.EndCol; c++)
                    yield return GetCell(r, c);
        }

        /// <summary>
        /// This stub does not check whether the new merge overlaps an earlier one and only records
        /// the size on the top-left cell. ReoGrid throws a RangeIntersectionException when a merge
        /// intersects an existing merged range.
        /// </summary>
        public void MergeRange(int row, int col, int rows, int cols)
        {
            var cell = GetCell(row, col);
            (cell.mergeRows, cell.mergeCols) = (rows, cols);
        }

        public void SetRangeStyles(RangePosition range, WorksheetRangeStyle style)
        {
            if (range.Rows < 0 && range.Cols < 0)
            {
                style.ApplyTo(rootStyle);
                foreach (var cell in rows.SelectMany(r => r.cells.Values).Where(c => c.style != null))
                    style.ApplyTo(cell.style);
            }
            else
            {
                foreach (var cell in CellsIn(range))
                    style.ApplyTo(cell.Style);
            }
        }

        public void SetRangeDataFormat(int row, int col, int rows, int cols, CellDataFormatFlag format, object dataFormatArgs)
        {
            foreach (var cell in CellsIn(new RangePosition(row, col, rows, cols)))
                (cell.dataFormat, cell.dataFormatArgs) = (format, dataFormatArgs);
        }

        // Each cell keeps the style of its own four sides.
        public void SetRangeBorders(RangePosition range, BorderPositions positions, RangeBorderStyle style)
        {
            range = FixRange(range);
            foreach (var cell in CellsIn(range))
            {
                int r = cell.Row, c = cell.Column;
                void Set(BorderPositions side, BorderPositions edge, bool atEdge, BorderPositions inside)
                {
                    if (positions.HasFlag(edge) && atEdge || positions.HasFlag(inside) && !atEdge)
                        cell.borders[side] = style;
                }
                Set(BorderPositions.Top, BorderPositions.Top, r == range.Row, BorderPositions.InsideHorizontal);
                Set(BorderPositions.Bottom, BorderPositions.Bottom, r == range.EndRow, BorderPositions.InsideHorizontal);
                Set(BorderPositions.Left, BorderPositions.Left, c == range.Col, BorderPositions.InsideVertical);
                Set(BorderPositions.Right, BorderPositions.Right, c == range.EndCol, BorderPositions.InsideVertical);
            }
        }

        internal void RaiseCellDataChanged(Cell cell) => CellDataChanged?.Invoke(this, new CellEventArgs(cell));

        // Sets the data of a range at once, remembers the old data for Undo and raises RangeDataChanged.
        private void SetRangeData(RangePosition range, object[,] data, bool undoable = true)
        {
            var old = new object[range.Rows, range.Cols];
            foreach (var cell in CellsIn(range))
            {
                int r = cell.Row - range.Row, c = cell.Column - range.Col;
                (old[r, c], cell.data) = (cell.data, data[r, c]);
            }
            if (undoable) undoStack.Push(new SetRangeDataAction(range, old));
            RangeDataChanged?.Invoke(this, new RangeEventArgs(range));
        }

        internal void Undo()
        {
            var action = undoStack.Pop();
            SetRangeData(action.Range, action.OldData, undoable: false);
        }

        #endregion

        #region Clipboard: the selection as tab-separated text

        private bool IsReadonly => settings.HasFlag(WorksheetSettings.Edit_Readonly);

        public bool CanCopy() => FixRange(selectionRange) is { Rows: > 0, Cols: > 0 };

        public bool CanCut() => !IsReadonly && CanCopy();

        public bool CanPaste() => !IsReadonly && Clipboard.ContainsText();

        public void Copy()
        {
            var range = CopyText();
            AfterCopy?.Invoke(this, new RangeEventArgs(range));
        }

        public void Cut()
        {
            var range = FixRange(selectionRange);
            BeforeCut?.Invoke(this, new RangeEventArgs(range));
            CopyText();
            SetRangeData(range, new object[range.Rows, range.Cols]);
            AfterCut?.Invoke(this, new RangeEventArgs(range));
        }

        // Pastes from the top-left cell of the selection, clipped to the sheet.
        public void Paste()
        {
            var lines = Clipboard.GetText().Replace("\r\n", "\n").TrimEnd('\n').Split('\n').Select(l => l.Split('\t')).ToArray();
            var range = FixRange(new RangePosition(selectionRange.Row, selectionRange.Col, lines.Length, lines.Max(l => l.Length)));
            var data = new object[range.Rows, range.Cols];
            for (int r = 0; r < range.Rows; r++)
                for (int c = 0; c < range.Cols && c < lines[r].Length; c++)
                    data[r, c] = lines[r][c];
            SetRangeData(range, data);
        }

        private RangePosition CopyText()
        {
            var range = FixRange(selectionRange);
            // This stub puts only tab-separated display text on the clipboard. ReoGrid also stores
            // its own range data there, so pasting inside ReoGrid can restore cell styles and
            // formats as well as values.
            Clipboard.SetText(string.Join("\r\n", Enumerable.Range(range.Row, range.Rows).Select(r =>
                string.Join("\t", Enumerable.Range(range.Col, range.Cols).Select(c => FindCell(r, c)?.DisplayText)))));
            return range;
        }

        #endregion
    }

    public sealed class CellCollection
    {
        private readonly Worksheet sheet;

        internal CellCollection(Worksheet sheet) => this.sheet = sheet;

        // The cell is created on first use.
        public Cell this[int row, int col] => sheet.GetCell(row, col);
    }

    public sealed class RowHeader
    {
        internal readonly Dictionary<ColumnHeader, Cell> cells = new();

        internal RowHeader() { }

        public int Index { get; internal set; }
        public string Text { get; set; }
        public bool IsAutoHeight { get; set; } = true;
        internal ushort Height { get; set; } = 20;
    }

    public sealed class ColumnHeader
    {
        private readonly Worksheet sheet;
        private HeaderBody body;

        internal ColumnHeader(Worksheet sheet) => this.sheet = sheet;

        public int Index { get; internal set; }
        public string Text { get; set; }
        // The body type given to new cells of this column.
        public Type DefaultCellBody { get; set; }
        public ColumnHeaderStyle Style { get; } = new();
        internal ushort Width { get; set; } = 70;
        internal Rectangle Bounds => new(0, 0, Width, sheet.ColumnHeaderHeight);

        // Drawn in place of Text.
        public HeaderBody Body
        {
            get => body;
            set
            {
                body = value;
                if (value != null) value.header = this;
            }
        }
    }

    public sealed class ColumnHeaderStyle
    {
        public ReoGridHorAlign HorizontalAlign { get; set; }
    }

    public readonly struct CellPosition
    {
        public CellPosition(int row, int col) => (Row, Col) = (row, col);

        public int Row { get; }
        public int Col { get; }
    }

    public readonly struct RangePosition
    {
        public RangePosition(int row, int col, int rows, int cols) => (Row, Col, Rows, Cols) = (row, col, rows, cols);

        public RangePosition(CellPosition pos) : this(pos.Row, pos.Col, 1, 1) { }

        // Every cell of the sheet, however many rows and columns it has (-1 stands for "all").
        public static RangePosition EntireRange => new(0, 0, -1, -1);

        public int Row { get; }
        public int Col { get; }
        public int Rows { get; }
        public int Cols { get; }
        public int EndRow => Row + Rows - 1;
        public int EndCol => Col + Cols - 1;
    }

    // The values are this stand-in's own. The raw bits ReoGridSamplesBehavior casts (0x2, 0x80,
    // 0x100, 0x1000, 0x2000, 0x100000, 0x2000000) name no setting here and are just kept.
    [Flags]
    public enum WorksheetSettings : long
    {
        View_ShowGridLine = 0x1,
        View_ShowFrozenLine = 0x4,
        View_AllowCellTextOverflow = 0x8,
        View_ShowHiddenCellLine = 0x10,
        View_ShowColumnHeader = 0x20,
        Edit_Readonly = 0x40,
        Edit_AutoFormatCell = 0x200,
        Edit_DragSelectionToMoveCells = 0x400,
        Edit_DragSelectionToFillSerial = 0x800,
        Edit_AllowAdjustRowHeight = 0x4000,
        Edit_AllowAdjustColumnWidth = 0x8000,
        Behavior_MouseWheelToScroll = 0x10000,
        Behavior_MouseWheelToZoom = 0x20000,
        Behavior_ScrollToFocusCell = 0x40000,
        Behavior_AllowUserChangingPageBreaks = 0x80000,
    }

    public enum WorksheetSelectionStyle
    {
        Default,
        FocusRect,
    }
}

namespace unvell.ReoGrid.Actions
{
    // A range edit that Undo reverts: the range and the data it held before.
    internal sealed record SetRangeDataAction(RangePosition Range, object[,] OldData);
}
