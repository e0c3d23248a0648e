// Stand-in for the ReoGrid WPF package (unvell.ReoGrid), which is not served here: the control
// holds one worksheet, keeps its appearance settings and hands Save on to ClosedXML. It draws
// nothing and has no editing UI of its own.
using System.Text;
using System.Windows.Controls;
using unvell.ReoGrid.Graphics;
using unvell.ReoGrid.IO;

namespace unvell.ReoGrid
{
    public class ReoGridControl : Control
    {
        public ReoGridControl() => CurrentWorksheet = new Worksheet(200, 100) { control = this };

        public Worksheet CurrentWorksheet { get; }

        public ControlAppearanceStyle ControlStyle { get; set; } = ControlAppearanceStyle.CreateDefaultControlStyle();

        // The menu opened by a right click over the cells.
        public ContextMenu CellsContextMenu
        {
            get => ContextMenu;
            set => ContextMenu = value;
        }

        // Undo covers the sheet's range edits (cut and paste).
        public bool CanUndo() => CurrentWorksheet.undoStack.Count > 0;

        public void Undo()
        {
            if (CanUndo())
                CurrentWorksheet.Undo();
        }

        // Writes the current worksheet. An .xlsx file is always UTF-8 inside, so encoding is not used.
        public void Save(string path, FileFormat format, Encoding encoding)
        {
            if (format != FileFormat.Excel2007)
                throw new NotSupportedException($"Format {format} is not supported.");
            ExcelWriter.Write(CurrentWorksheet, path);
        }
    }

    public sealed class ControlAppearanceStyle
    {
        private readonly Dictionary<ControlAppearanceColors, SolidColor> colors = new();

        private ControlAppearanceStyle() { }

        // No colours are set by default; the stand-in paints nothing with them.
        public static ControlAppearanceStyle CreateDefaultControlStyle() => new();

        public SolidColor this[ControlAppearanceColors key]
        {
            get => colors.GetValueOrDefault(key);
            set => colors[key] = value;
        }

        public float SelectionBorderWidth { get; set; } = 3;
    }

    public enum ControlAppearanceColors
    {
        LeadHeadNormal, LeadHeadHover, LeadHeadSelected,
        ColHeadSplitter, ColHeadNormalStart, ColHeadNormalEnd, ColHeadHoverStart, ColHeadHoverEnd,
        ColHeadSelectedStart, ColHeadSelectedEnd, ColHeadFullSelectedStart, ColHeadFullSelectedEnd,
        ColHeadInvalidStart, ColHeadInvalidEnd, ColHeadText,
        RowHeadSplitter, RowHeadNormal, RowHeadHover, RowHeadSelected, RowHeadFullSelected,
        RowHeadInvalid, RowHeadText,
        GridBackground, SelectionBorder,
    }

    public static class RGUtility
    {
        // Column letters: 0 -> A, 25 -> Z, 26 -> AA.
        public static string GetAlphaChar(int index) =>
            (index < 26 ? "" : GetAlphaChar(index / 26 - 1)) + (char)('A' + index % 26);
    }
}
