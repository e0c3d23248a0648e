/*
 * Turns a ReoGrid control into an editable 16-row by 24-column tablet whose cells come from the
 * bound CellTemplates and whose contents are kept in sync with the bound Values dictionary. On the
 * control's first Loaded event it styles and sizes the worksheet, then applies templates and
 * values. After that, property-change callbacks reapply templates or values whenever a new
 * instance is bound. Worksheet edit events write cell text back into the same dictionary.
 * Selection flows both ways through SelectionRange. Cell clicks run SetupTabletCommand. Copy and
 * cut rewrite the clipboard, renaming ReoGrid's partial-grid format so that pastes are not read as
 * a ReoGrid grid.
 */
using Igra.ReoGrid;
using Igra.ViewModels;
using Microsoft.Xaml.Behaviors;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using unvell.ReoGrid;
using unvell.ReoGrid.Events;
using unvell.ReoGrid.Graphics;

namespace Igra.Behaviors
{
    /// <summary>
    /// All state lives in the dependency properties and the attached control. The two static
    /// strings are the only shared data, and they are used by both clipboard helpers.
    /// </summary>
    internal class ReoGridTabletBehavior : Behavior<ReoGridControl>
    {
        #region keep original ReoGrid copied values because all of them wiped after we alter grid values

        /// <summary>
        ///     original PartialGridIdentity format
        /// </summary>
        private static readonly string _originalPartialGridIdentity = "{CB3BE3D1-2BF9-4fa6-9B35-374F6A0412CE}";

        /// <summary>
        ///     disguised PartialGridIdentity format
        /// </summary>
        private static readonly string _disguisedPartialGridIdentity = "{B0C54BF3-79FE-4B31-81A6-1CE75C669351}";

        #endregion keep original ReoGrid copied values because all of them wiped after we alter grid values

        /// <summary>
        /// A jagged array indexed [row][column]. Rows may have different lengths, and each inner
        /// array fills only as many cells as it has entries.
        /// </summary>
        public static readonly DependencyProperty CellTemplatesProperty
            = DependencyProperty.Register(nameof(CellTemplates),
                                          typeof(TabletCellTemplate[][]),
                                          typeof(ReoGridTabletBehavior),
                                          new FrameworkPropertyMetadata(default(TabletCellTemplate[][]),
                                                                        OnTemplateChanged));

        /// <summary>
        /// Keys are (row, column) tuples, zero-based. Edits in the grid write into this same
        /// dictionary instance. Changing its contents does not raise OnValuesChanged; only
        /// assigning a new dictionary does.
        /// </summary>
        public static readonly DependencyProperty ValuesProperty = DependencyProperty.Register(nameof(Values),
                                                                                                typeof(Dictionary<(int, int), string>),
                                                                                                typeof(ReoGridTabletBehavior),
                                                                                                new FrameworkPropertyMetadata(default(Dictionary<(int, int), string>),
                                                                                                                              OnValuesChanged));

        /// <summary>
        /// Two-way link with the worksheet selection. The grid pushes its selection here, and a
        /// value set from outside is pushed back to the grid.
        /// </summary>
        public static readonly DependencyProperty SelectionRangeProperty = DependencyProperty.Register(name: nameof(SelectionRange),
                                                                                                       propertyType: typeof(RangePosition),
                                                                                                       ownerType: typeof(ReoGridTabletBehavior),
                                                                                                       typeMetadata: new FrameworkPropertyMetadata(OnSelectionRangeChanged));

        /// <summary>
        /// Runs with the clicked cell as its parameter. If no command is bound, a click does
        /// nothing.
        /// </summary>
        public static readonly DependencyProperty SetupTabletCommandProperty = DependencyProperty.Register(name: nameof(SetupTabletCommand),
                                                                                                           propertyType: typeof(ICommand),
                                                                                                           ownerType: typeof(ReoGridTabletBehavior));

        public TabletCellTemplate[][] CellTemplates
        {
            get => (TabletCellTemplate[][])GetValue(CellTemplatesProperty);
            set => SetValue(CellTemplatesProperty, value);
        }

        public Dictionary<(int, int), string> Values
        {
            get => (Dictionary<(int, int), string>)GetValue(ValuesProperty);
            set => SetValue(ValuesProperty, value);
        }

        public RangePosition SelectionRange
        {
            get => (RangePosition)GetValue(SelectionRangeProperty);
            set => SetValue(SelectionRangeProperty, value);
        }

        public ICommand SetupTabletCommand 
        {
            get => (ICommand)GetValue(SetupTabletCommandProperty);
            set => SetValue(SetupTabletCommandProperty, value);
        }

        /// <summary>
        /// Setup waits for Loaded, so it runs only once the control is in the visual tree.
        /// Templates or values bound before that point are applied in ReoGrid_Loaded.
        /// </summary>
        protected override void OnAttached()
        {
            AssociatedObject.Loaded += ReoGrid_Loaded;
        }

        /// <summary>
        /// Rebuilds every cell body when a new template array is assigned. Before the behavior is
        /// attached, ApplyTemplate returns early.
        /// </summary>
        private static void OnTemplateChanged(DependencyObject dependencyObject,
                                              DependencyPropertyChangedEventArgs e)
        {
            if (dependencyObject is not ReoGridTabletBehavior behavior)
                return;

            behavior.ApplyTemplate();
        }

        private static void OnValuesChanged(DependencyObject dependencyObject,
                                            DependencyPropertyChangedEventArgs e)
        {
            if (dependencyObject is not ReoGridTabletBehavior behavior)
                return;

            behavior.ApplyValues();
        }

        /// <summary>
        /// Non-RangePosition values, including null, are ignored.
        /// </summary>
        private static void OnSelectionRangeChanged(DependencyObject dependencyObject,
                                                    DependencyPropertyChangedEventArgs e)
        {
            if (dependencyObject is not ReoGridTabletBehavior behavior)
                return;

            if (e.NewValue is not RangePosition newRange)
                return;

            behavior.AssociatedObject.CurrentWorksheet.SelectionRange = newRange;
        }

        /// <summary>
        /// Order matters: SetupWorksheet sizes the sheet to 16×24 before ApplyTemplate clears and
        /// fills cells, and values go in last so they land on the templated cells.
        /// </summary>
        private void ReoGrid_Loaded(object sender,
                                    RoutedEventArgs e)
        {
            // Unsubscribing first keeps a later Loaded event from adding the worksheet event
            // handlers a second time.
            AssociatedObject.Loaded -= ReoGrid_Loaded;

            SetupWorksheet();
            ApplyTemplate();
            ApplyValues();
        }

        private void SetupWorksheet()
        {
            var grid = AssociatedObject;
            // Header backgrounds, splitters and the selection border are all set to the same light
            // gray, and header text is set to black. The headers therefore read as plain labels
            // with no hover or selection highlighting.
            var style = ControlAppearanceStyle.CreateDefaultControlStyle();
            style[ControlAppearanceColors.LeadHeadNormal] = SolidColor.FromArgb(255, 250, 250, 250);
            style[ControlAppearanceColors.LeadHeadHover] = SolidColor.FromArgb(255, 250, 250, 250);
            style[ControlAppearanceColors.LeadHeadSelected] = SolidColor.FromArgb(255, 250, 250, 250);
            style[ControlAppearanceColors.ColHeadSplitter] = SolidColor.FromArgb(255, 250, 250, 250);
            style[ControlAppearanceColors.ColHeadNormalStart] = SolidColor.FromArgb(255, 250, 250, 250);
            style[ControlAppearanceColors.ColHeadNormalEnd] = SolidColor.FromArgb(255, 250, 250, 250);
            style[ControlAppearanceColors.ColHeadHoverStart] = SolidColor.FromArgb(255, 250, 250, 250);
            style[ControlAppearanceColors.ColHeadHoverEnd] = SolidColor.FromArgb(255, 250, 250, 250);
            style[ControlAppearanceColors.ColHeadSelectedStart] = SolidColor.FromArgb(255, 250, 250, 250);
            style[ControlAppearanceColors.ColHeadSelectedEnd] = SolidColor.FromArgb(255, 250, 250, 250);
            style[ControlAppearanceColors.ColHeadFullSelectedStart] = SolidColor.FromArgb(255, 250, 250, 250);
            style[ControlAppearanceColors.ColHeadFullSelectedEnd] = SolidColor.FromArgb(255, 250, 250, 250);
            style[ControlAppearanceColors.ColHeadInvalidStart] = SolidColor.FromArgb(255, 0, 0, 0);
            style[ControlAppearanceColors.ColHeadInvalidEnd] = SolidColor.FromArgb(255, 0, 0, 0);
            style[ControlAppearanceColors.ColHeadText] = SolidColor.FromArgb(255, 0, 0, 0);
            style[ControlAppearanceColors.RowHeadSplitter] = SolidColor.FromArgb(255, 250, 250, 250);
            style[ControlAppearanceColors.RowHeadNormal] = SolidColor.FromArgb(255, 250, 250, 250);
            style[ControlAppearanceColors.RowHeadHover] = SolidColor.FromArgb(255, 250, 250, 250);
            style[ControlAppearanceColors.SelectionBorder] = SolidColor.FromArgb(255, 250, 250, 250);
            style[ControlAppearanceColors.RowHeadSelected] = SolidColor.FromArgb(255, 250, 250, 250);
            style[ControlAppearanceColors.RowHeadFullSelected] = SolidColor.FromArgb(255, 250, 250, 250);
            style[ControlAppearanceColors.RowHeadInvalid] = SolidColor.FromArgb(255, 0, 0, 0);
            style[ControlAppearanceColors.RowHeadText] = SolidColor.FromArgb(255, 0, 0, 0);
            style.SelectionBorderWidth = 1f;
            grid.ControlStyle = style;

            var sheet = grid.CurrentWorksheet;
            // Turns off grid lines, frozen lines, drag-to-move, drag-to-fill and mouse-wheel
            // scrolling and zooming, while editing stays on.
            sheet.SetSettings(WorksheetSettings.View_ShowGridLine, false);
            sheet.SetSettings(WorksheetSettings.View_ShowFrozenLine, false);
            sheet.SetSettings(WorksheetSettings.Edit_Readonly, false);
            sheet.SetSettings(WorksheetSettings.Edit_DragSelectionToMoveCells, false);
            sheet.SetSettings(WorksheetSettings.Edit_DragSelectionToFillSerial, false);
            sheet.SetSettings(WorksheetSettings.Behavior_MouseWheelToScroll, false);
            sheet.SetSettings(WorksheetSettings.Behavior_MouseWheelToZoom, false);
            sheet.SelectionStyle = WorksheetSelectionStyle.FocusRect;
            // Row headers get letters through RGUtility.GetAlphaChar, starting from index 0.
            // Column headers get 1-based numbers: index 0 shows "1" and index 23 shows "24".
            sheet.SetRows(16);
            foreach (var rowHeader in sheet.RowHeaders)
            {
                rowHeader.Text = RGUtility.GetAlphaChar(rowHeader.Index);
            }

            sheet.SetCols(24);
            foreach (var columnHeader in sheet.ColumnHeaders)
            {
                columnHeader.Text = (columnHeader.Index + 1).ToString();
            }

            // All 16 rows are set to 56 high and all 24 columns to 108 wide.
            sheet.SetRowsHeight(0,
                                16,
                                56);

            sheet.SetColumnsWidth(0,
                                  24,
                                  108);

            sheet.IndentSize = 3f;

            // Only the style parts named in Flag are applied, so the font, alignment, indent and
            // padding are set without touching other style properties.
            sheet.SetRangeStyles(RangePosition.EntireRange,
                                 new WorksheetRangeStyle
                                 {
                                     Flag = PlainStyleFlag.FontName
                                     | PlainStyleFlag.FontSize
                                     | PlainStyleFlag.HorizontalAlign
                                     | PlainStyleFlag.VerticalAlign
                                     | PlainStyleFlag.Indent
                                     | PlainStyleFlag.Padding,

                                     Padding = new PaddingValue(4, 4, 3, 3),
                                     VAlign = ReoGridVerAlign.Middle,
                                     HAlign = ReoGridHorAlign.Left,
                                     Indent = 1,
                                     FontName = "Segoe UI",
                                     FontSize = 12f,
                                 });

            // Draws a dotted, mostly transparent outline around the top-left block of 8 rows by 12
            // columns.
            sheet.SetRangeBorders(new RangePosition(row: 0,
                                                    col: 0,
                                                    rows: 8,
                                                    cols: 12),
                                  BorderPositions.Outside,
                                  new RangeBorderStyle
                                  {
                                      Color = SolidColor.FromArgb(40, 0, 0, 0),
                                      Style = BorderLineStyle.Dotted,
                                  });

            // After a copy, the clipboard's ReoGrid format is renamed so that pasting is not
            // treated as a ReoGrid partial grid.
            sheet.AfterCopy += (_, _) => ConcealClipboard();
            // Before a cut, the format name is restored so ReoGrid handles its own cut. AfterCut
            // renames it again, then redraws the outline that the cut removed.
            sheet.BeforeCut += (_, _) =>
            {
                RevealClipboard();
            };
            sheet.AfterCut += (_, _) =>
            {
                ConcealClipboard();
                sheet.SetRangeBorders(new RangePosition(row: 0,
                                                        col: 0,
                                                        rows: 8,
                                                        cols: 12),
                                      BorderPositions.Outside,
                                      new RangeBorderStyle
                                      {
                                          Color = SolidColor.FromArgb(40, 0, 0, 0),
                                          Style = BorderLineStyle.Dotted, // repaint borders
                                      });
            };

            // Seeds the bound property with the grid's current selection before listening for
            // changes, so the two start out equal.
            SelectionRange = sheet.SelectionRange;
            sheet.SelectionRangeChanged += (_, _) =>
            {
                SelectionRange = sheet.SelectionRange;
            };

            // Single-cell edits and range changes such as pastes are handled separately. Both
            // write DisplayText into Values.
            sheet.CellDataChanged += Worksheet_CellDataChanged;
            sheet.RangeDataChanged += Worksheet_RangeDataChanged;
        }

        /// <summary>
        /// Writes nothing if no dictionary is bound.
        /// </summary>
        private void Worksheet_CellDataChanged(object sender,
                                               CellEventArgs e)
        {
            if (e.Cell is not { } cell)
                return;

            if (Values is not { } values)
                return;

            // When the text normalizes to a number, only the cell data is rewritten here, and this
            // branch adds no entry to Values. Other text is stored under the cell's (row, column)
            // key.
            if (Utilities.TryNormalizeDouble(cell.GetData<string>(), out var normalizedValue))
            {
                cell.Data = normalizedValue; // normalize the double
            }
            else
            {
                values[(cell.Row, cell.Column)] = cell.DisplayText;
            }
        }

        /// <summary>
        /// End indexes are inclusive. For example, a range covering rows 0–1 and columns 0–2 writes
        /// 2 × 3 = 6 entries, each taken from the cell's DisplayText.
        /// </summary>
        private void Worksheet_RangeDataChanged(object sender,
                                                RangeEventArgs e)
        {
            if (AssociatedObject?.CurrentWorksheet is not { } sheet)
                return;

            if (Values is not { } values)
                return;

            for (var row = e.Range.Row;
                 row <= e.Range.EndRow;
                 row++)
            {
                for (var col = e.Range.Col;
                     col <= e.Range.EndCol;
                     col++)
                {
                    values[(row, col)] = sheet.Cells[row, col].DisplayText;
                }
            }
        }

        /// <summary>
        /// Builds a new clipboard object that holds only the grid data, stored under the alternate
        /// format name, plus plain text. Any other formats on the source clipboard are dropped.
        /// </summary>
        private static void ConcealClipboard()
        {
            if (Clipboard.GetDataObject() is not DataObject sourceDataObject)
                return;

            var disguisedDataObject = new DataObject();

            // The grid data object is carried across unchanged; only the format name it is stored
            // under changes.
            if (sourceDataObject.GetData(_originalPartialGridIdentity) is { } identityData)
            {
                disguisedDataObject.SetData(_disguisedPartialGridIdentity, identityData);
            }

            if (sourceDataObject.ContainsText())
            {
                disguisedDataObject.SetText(sourceDataObject.GetText());
            }

            Clipboard.SetDataObject(disguisedDataObject);
        }

        /// <summary>
        /// Does the reverse of ConcealClipboard, moving the data from the alternate format name
        /// back to ReoGrid's own name and keeping the plain text.
        /// </summary>
        private static void RevealClipboard()
        {
            if (Clipboard.GetDataObject() is not DataObject sourceDataObject)
                return;

            var disguisedDataObject = new DataObject();
            if (sourceDataObject.GetData(_disguisedPartialGridIdentity) is { } identityData)
            {
                disguisedDataObject.SetData(_originalPartialGridIdentity, identityData);
            }

            if (sourceDataObject.ContainsText())
            {
                disguisedDataObject.SetText(sourceDataObject.GetText());
            }

            Clipboard.SetDataObject(disguisedDataObject);
        }

        /// <summary>
        /// First clears the body of every cell in the sheet, so cells with no template entry are
        /// left without a body. Then it places one new TabletCell for each template entry at
        /// [row][col].
        /// </summary>
        private void ApplyTemplate()
        {
            if (AssociatedObject is not { } grid)
                return;

            if (CellTemplates is not { } templates)
                return;

            var sheet = grid.CurrentWorksheet;
            for (var row = 0; row < sheet.RowCount; row++)
            {
                for (var col = 0; col < sheet.ColumnCount; col++)
                {
                    sheet.Cells[row, col].Body = null;
                }
            }

            for (var row = 0; row < templates.Length; row++)
            {
                for (var col = 0; col < templates[row].Length; col++)
                {
                    var template = templates[row][col];
                    var cell = new TabletCell(template);
                    // A weak subscription lets a cell raise Click without holding a strong
                    // reference to this behavior.
                    WeakEventManager<TabletCell, CellEventArgs>.AddHandler(cell, "Click", TabletCell_Click);
                    sheet[row, col] = cell;
                }
            }
        }

        /// <summary>
        /// Writes each dictionary entry into the cell data. Cells with no key in the dictionary
        /// keep their current data.
        /// </summary>
        private void ApplyValues()
        {
            if (AssociatedObject is not { } grid)
                return;

            if (Values is not { } values)
                return;

            var sheet = grid.CurrentWorksheet;
            foreach (var (position, value) in values)
            {
                // Item1 is the row and Item2 is the column, matching the keys written by the edit
                // handlers.
                sheet.Cells[position.Item1, position.Item2].Data = value;
            }
        }

        private void UpdateDataSource(int row,
                                      int column)
        {
        }

        /// <summary>
        /// Passes the clicked cell from the event args as the command parameter.
        /// </summary>
        private void TabletCell_Click(object sender,
                                     CellEventArgs e)
        {
            SetupTabletCommand?.Execute(e.Cell);
        }
    }
}
