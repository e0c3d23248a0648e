/*
 * Keeps a ReoGrid worksheet and an observable collection of result view models in step, in both
 * directions: rows are written from the collection, and user edits are written back into the view
 * model at the same row and column. Setup waits for the control's Loaded event, which styles the
 * sheet, lays out thirteen columns, fills in the current results and subscribes to the save
 * stream. After that, collection Add and Remove notifications append or delete rows, and cell and
 * range change events map cells back to view-model properties. The shared flag
 * _ignoreCellDataChanged is raised around the bulk writes in ApplyResults, the Add handler and
 * SaveToExcel, so those writes are not echoed back. Saving to Excel adds a header row, spare rows
 * and columns and the plot image, exports, then removes them again.
 */
using System.IO;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Reactive;
using System.Windows;
using Igra.ReoGrid;
using Igra.Services;
using Igra.ViewModels;
using Microsoft.Xaml.Behaviors;
using unvell.ReoGrid;
using unvell.ReoGrid.Actions;
using unvell.ReoGrid.Drawing;
using unvell.ReoGrid.Events;
using DataFormat = unvell.ReoGrid.DataFormat;
using Rectangle = unvell.ReoGrid.Graphics.Rectangle;
using CellDataFormatFlag = unvell.ReoGrid.DataFormat.CellDataFormatFlag;
using NumberDataFormatter = unvell.ReoGrid.DataFormat.NumberDataFormatter;
using SolidColor = unvell.ReoGrid.Graphics.SolidColor;

namespace Igra.Behaviors;

internal class ReoGridResultsBehavior : Behavior<ReoGridControl>
{
    /// <summary>
    /// The live subscription to SaveToExcelObservable. It is disposed and replaced on load and on
    /// each change of the property, so at most one subscription is active at a time.
    /// </summary>
    private IDisposable? _saveToExcelSubscription;
    /// <summary>
    /// While true, SetResultProperty and Results_CollectionChanged return at once. Every place that
    /// sets it resets it in a finally block, so an exception cannot leave user edits ignored.
    /// </summary>
    private bool _ignoreCellDataChanged;

    public ObservableCollection<ResultViewModel>? Results
    {
        get => (ObservableCollection<ResultViewModel>)GetValue(ResultsProperty);
        set => SetValue(ResultsProperty, value);
    }

    public IObservable<Unit>? SaveToExcelObservable
    {
        get => (IObservable<Unit>)GetValue(SaveToExcelObservableProperty);
        set => SetValue(SaveToExcelObservableProperty, value);
    }

    protected override void OnAttached()
    {
        // Until Loaded fires, a change of Results only moves the collection handler, because
        // OnResultsChanged checks IsLoaded before touching the sheet.
        AssociatedObject.Loaded += ReoGrid_Loaded;
    }

    /// <summary>
    /// The weak event manager subscribes to the collection without the collection holding this
    /// behavior alive. The handler moves from the old collection to the new one, and a loaded sheet
    /// drops the old rows for the new collection's.
    /// </summary>
    private static void OnResultsChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
    {
        if (dependencyObject is not ReoGridResultsBehavior behavior)
            return;

        if (e.OldValue is ObservableCollection<ResultViewModel> oldViewModels)
            CollectionChangedEventManager.RemoveHandler(oldViewModels, behavior.Results_CollectionChanged);

        if (e.NewValue is ObservableCollection<ResultViewModel> newViewModels)
            CollectionChangedEventManager.AddHandler(newViewModels, behavior.Results_CollectionChanged);

        // If the grid is not loaded yet, nothing is written here; ReoGrid_Loaded fills the rows
        // later from whatever Results holds then.
        if (behavior.AssociatedObject is { IsLoaded: true } reoGrid)
        {
            // One blank row is left, as SetupWorksheet leaves it, before the new results are applied.
            reoGrid.CurrentWorksheet.InsertRows(0, 1);
            // SetRows(1) truncates to the freshly inserted empty row, so no old data survives.
            // Example: 5 old rows, insert gives 6 with row 0 blank, truncate leaves that 1 blank
            // row, and ApplyResults then resizes to the new count or leaves it if the collection
            // is empty.
            reoGrid.CurrentWorksheet.SetRows(1);
            behavior.ApplyResults();
        }
    }

    private static void OnSaveToExcelObservableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not ReoGridResultsBehavior behavior)
            return;
            
        // The old subscription is dropped even before load; a null observable simply leaves no
        // subscription.
        behavior.ResubscribeToSaveToExcelObservable();
    }

    private void ReoGrid_Loaded(object sender, RoutedEventArgs e)
    {
        // Unhooking makes the setup run only once, even if the control is loaded again.
        // SetupColumns must precede ApplyResults, because DoAddResult writes up to column 12 and
        // needs the 13 columns to exist.
        AssociatedObject.Loaded -= ReoGrid_Loaded;
        SetupWorksheet();
        SetupColumns();
        ApplyResults();
        ResubscribeToSaveToExcelObservable();
    }

    private void ResubscribeToSaveToExcelObservable()
    {
        // When SaveToExcelObservable is null the field ends up null, so a later call has nothing
        // to dispose.
        _saveToExcelSubscription?.Dispose();
        _saveToExcelSubscription = SaveToExcelObservable?.Subscribe(_ => SaveToExcel());
    }

    private void SetupWorksheet()
    {
        ReoGridControl reoGrid = AssociatedObject;

        // Header and lead areas are painted white with black text, the selection border is light
        // grey and 2 pixels wide.
        ControlAppearanceStyle style = ControlAppearanceStyle.CreateDefaultControlStyle();
        style[ControlAppearanceColors.LeadHeadNormal] =
            SolidColor.FromArgb(255, 255, 255, 255);
        style[ControlAppearanceColors.LeadHeadHover] =
            SolidColor.FromArgb(255, 255, 255, 255);
        style[ControlAppearanceColors.LeadHeadSelected] =
            SolidColor.FromArgb(255, 255, 255, 255);
        style[ControlAppearanceColors.ColHeadSplitter] =
            SolidColor.FromArgb(255, 255, 255, 255);
        style[ControlAppearanceColors.ColHeadNormalStart] =
            SolidColor.FromArgb(255, 255, 255, 255);
        style[ControlAppearanceColors.ColHeadNormalEnd] =
            SolidColor.FromArgb(255, 255, 255, 255);
        style[ControlAppearanceColors.ColHeadHoverStart] =
            SolidColor.FromArgb(255, 255, 255, 255);
        style[ControlAppearanceColors.ColHeadHoverEnd] =
            SolidColor.FromArgb(255, 255, 255, 255);
        style[ControlAppearanceColors.ColHeadSelectedStart] =
            SolidColor.FromArgb(255, 255, 255, 255);
        style[ControlAppearanceColors.ColHeadSelectedEnd] =
            SolidColor.FromArgb(255, 255, 255, 255);
        style[ControlAppearanceColors.ColHeadFullSelectedStart] =
            SolidColor.FromArgb(255, 255, 255, 255);
        style[ControlAppearanceColors.ColHeadFullSelectedEnd] =
            SolidColor.FromArgb(255, 255, 255, 255);
        style[ControlAppearanceColors.ColHeadInvalidStart] =
            SolidColor.FromArgb(255, 0, 0, 0);
        style[ControlAppearanceColors.ColHeadInvalidEnd] =
            SolidColor.FromArgb(255, 0, 0, 0);
        style[ControlAppearanceColors.ColHeadText] =
            SolidColor.FromArgb(255, 0, 0, 0);
        style[ControlAppearanceColors.RowHeadSplitter] =
            SolidColor.FromArgb(255, 255, 255, 255);
        style[ControlAppearanceColors.RowHeadNormal] =
            SolidColor.FromArgb(255, 255, 255, 255);
        style[ControlAppearanceColors.RowHeadHover] =
            SolidColor.FromArgb(255, 255, 255, 255);
        style[ControlAppearanceColors.GridBackground] =
            SolidColor.FromArgb(255, 255, 255, 255);
        style[ControlAppearanceColors.SelectionBorder] =
            SolidColor.FromArgb(255, 191, 191, 191);
        style[ControlAppearanceColors.RowHeadSelected] =
            SolidColor.FromArgb(255, 255, 255, 255);
        style[ControlAppearanceColors.RowHeadFullSelected] =
            SolidColor.FromArgb(255, 255, 255, 255);
        style[ControlAppearanceColors.RowHeadInvalid] =
            SolidColor.FromArgb(255, 0, 0, 0);
        style[ControlAppearanceColors.RowHeadText] =
            SolidColor.FromArgb(255, 0, 0, 0);
        style.SelectionBorderWidth = 2f;
        reoGrid.ControlStyle = style;

        Worksheet worksheet = reoGrid.CurrentWorksheet;
        // Cells stay editable, and ReoGrid's automatic formatting of typed values is turned off.
        worksheet.SetSettings(WorksheetSettings.Edit_Readonly, false);
        worksheet.SetSettings(WorksheetSettings.Edit_AutoFormatCell, false);
        worksheet.SetSettings(WorksheetSettings.Behavior_MouseWheelToZoom, false);
        worksheet.SetSettings(WorksheetSettings.Behavior_ScrollToFocusCell, false);
        worksheet.SetSettings(WorksheetSettings.View_ShowGridLine, true);
        worksheet.SetSettings(WorksheetSettings.View_AllowCellTextOverflow, false);
        worksheet.SetSettings(WorksheetSettings.View_ShowHiddenCellLine, false);
        worksheet.SelectionStyle = WorksheetSelectionStyle.FocusRect;
        worksheet.IndentSize = 3;
        // Base style for every cell: centred text in Segoe UI 11, middle vertical alignment,
        // padding and indent. SetupColumns later overrides the alignment for column 1's header.
        worksheet.SetRangeStyles(RangePosition.EntireRange, new WorksheetRangeStyle
        {
            Flag =
                PlainStyleFlag.FontName | PlainStyleFlag.FontSize | PlainStyleFlag.HorizontalAlign
                | PlainStyleFlag.VerticalAlign | PlainStyleFlag.Padding | PlainStyleFlag.Indent,
            Padding = new PaddingValue(4, 4, 3, 3),
            VAlign = ReoGridVerAlign.Middle,
            HAlign = ReoGridHorAlign.Center,
            Indent = 1,
            FontName = "Segoe UI",
            FontSize = 11f,
        });
        // Writes the worksheet's non-public colHeaderHeight field through reflection, giving a
        // 36-pixel header row for the two-line header texts. If the field does not exist,
        // InvokeMember throws a MissingFieldException during setup.
        typeof(Worksheet).InvokeMember("colHeaderHeight",
            System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic
            | System.Reflection.BindingFlags.SetField, null, worksheet, new object[] { (ushort)36 });
        
        //A hack to prevent a silly default behavior.
        worksheet.AfterCopy += (_, _) => ConcealClipboard();
        // After a copy or cut, the grid's own clipboard data is moved to a second format key.
        // BeforeCut moves it back under the original key, and AfterCut hides it again.
        worksheet.BeforeCut += (_, _) => RevealClipboard();
        worksheet.AfterCut += (_, _) => ConcealClipboard();

        // Both events feed SetResultProperty: one for single-cell edits, the other for multi-cell
        // changes such as a paste.
        worksheet.CellDataChanged += Worksheet_CellDataChanged;
        worksheet.RangeDataChanged += Worksheet_RangeDataChanged;
        // An empty sheet keeps this one blank row; ApplyResults and the Add handler replace it
        // once results arrive.
        worksheet.SetRows(1);
    }

    private void SetupColumns()
    {
        SessionViewModel session = Igra.Accessors.SessionAccessor.Instance;
        Worksheet worksheet = AssociatedObject.CurrentWorksheet;

        // Columns 0 to 12. SetResultProperty writes back only columns 1 to 11; column 0 and the
        // checkbox column 12 are never read back.
        worksheet.SetCols(13);

        worksheet.ColumnHeaders[0].Text = "Номер\nобразца";
        worksheet.ColumnHeaders[0].DefaultCellBody = typeof(ResultsCell);
        worksheet.SetColumnsWidth(0, 1, 54);

        worksheet.ColumnHeaders[1].Text = "Идентификатор\n(ФИО, шифр, др.)";
        worksheet.ColumnHeaders[1].Style.HorizontalAlign = ReoGridHorAlign.Left;
        worksheet.ColumnHeaders[1].DefaultCellBody = typeof(ResultsCell);
        worksheet.SetColumnsWidth(1, 1, 216);

        worksheet.ColumnHeaders[2].Text = "Дата сдачи крови";
        worksheet.ColumnHeaders[2].DefaultCellBody = typeof(ResultsCell);
        worksheet.SetColumnsWidth(2, 1, 108);

        worksheet.ColumnHeaders[3].Text = "Дополнительная\nинформация";
        worksheet.ColumnHeaders[3].DefaultCellBody = typeof(ResultsCell);
        worksheet.SetColumnsWidth(3, 1, 216);

        worksheet.ColumnHeaders[4].Text = "ОП ОКО";
        worksheet.ColumnHeaders[4].DefaultCellBody = typeof(ResultsCell);
        worksheet.SetColumnsWidth(4, 1, 108);

        // The unit text is read once from the session at setup, so a later change of the analysis
        // unit does not relabel the header.
        worksheet.ColumnHeaders[5].Text = $"ИНФ-γ ОКО,\n{MeasureUnitService.MeasureUnitToString(session.Analysis.MeasureUnit)}";
        worksheet.ColumnHeaders[5].DefaultCellBody = typeof(ResultsCell);
        worksheet.SetColumnsWidth(5, 1, 108);

        worksheet.ColumnHeaders[6].Text = "ОП Т-антиген";
        worksheet.ColumnHeaders[6].DefaultCellBody = typeof(ResultsCell);
        worksheet.SetColumnsWidth(6, 1, 108);

        worksheet.ColumnHeaders[7].Text =
            $"ИНФ-γ Т-антиген,\n{MeasureUnitService.MeasureUnitToString(session.Analysis.MeasureUnit)}";
        worksheet.ColumnHeaders[7].DefaultCellBody = typeof(ResultsCell);
        worksheet.SetColumnsWidth(7, 1, 108);

        worksheet.ColumnHeaders[8].Text = "ОП ПКО";
        worksheet.ColumnHeaders[8].DefaultCellBody = typeof(ResultsCell);
        worksheet.SetColumnsWidth(8, 1, 108);

        worksheet.ColumnHeaders[9].Text =
            $"ΔИНФ-γ (Т-антиген\n- ОКО), {MeasureUnitService.MeasureUnitToString(session.Analysis.MeasureUnit)}";
        worksheet.ColumnHeaders[9].DefaultCellBody = typeof(ResultsCell);
        worksheet.SetColumnsWidth(9, 1, 108);

        worksheet.ColumnHeaders[10].Text = "Интерпретация\nрезультата";
        worksheet.ColumnHeaders[10].DefaultCellBody = typeof(ResultsCell);
        worksheet.SetColumnsWidth(10, 1, 184);

        worksheet.ColumnHeaders[11].Text = "Комментарий";
        worksheet.ColumnHeaders[11].DefaultCellBody = typeof(ResultsCell);
        worksheet.SetColumnsWidth(11, 1, 248);

        // Column 12 gets no default cell body, because DoAddResult puts a CheckBoxCell into each
        // row there.
        worksheet.ColumnHeaders[12].Text = "Печатать в\nзаключении";
        worksheet.SetColumnsWidth(12, 1, 54);
    }

    private void ApplyResults()
    {
        ReoGridControl? reoGrid = AssociatedObject;
        if (reoGrid == null)
            return;
            
        Worksheet worksheet = reoGrid.CurrentWorksheet;

        // A snapshot array, so the loop below works on a fixed list.
        ResultViewModel[]? results = Results?.ToArray();
        // Null or empty results return before SetRows, leaving the existing rows, such as the
        // single blank row, unchanged.
        if (results == null || results.Length is 0)
            return;

        // Example: 3 results give rows 0 to 2, each 30 pixels high.
        worksheet.SetRows(results.Length);
        worksheet.SetRowsHeight(0, worksheet.RowCount, 30);

        try
        {
            _ignoreCellDataChanged = true;

            for (int i = 0; i < results.Length; ++i)
                DoAddResult(worksheet, i, results[i]);
        }
        finally
        {
            _ignoreCellDataChanged = false;
        }

        // The range starts at row 0 and column 4 and spans results.Length rows and 7 columns.
        // Example: 3 results cover rows 0 to 2 and columns 4 to 10, shown with 4 decimal places.
        // Rows appended later by the Add handler do not get this format.
        worksheet.SetRangeDataFormat(0,
            4,
            results.Length,
            7,
            CellDataFormatFlag.Number,
            new NumberDataFormatter.NumberFormatArgs { DecimalPlaces = 4 });
    }

    /// <summary>
    /// The two clipboard format keys between which ConcealClipboard and RevealClipboard move the
    /// grid's data.
    /// </summary>
    private static readonly string _originalPartialGridIdentity = "{CB3BE3D1-2BF9-4fa6-9B35-374F6A0412CE}";
    private static readonly string _disguisedPartialGridIdentity = "{B0C54BF3-79FE-4B31-81A6-1CE75C669351}";

    private static void ConcealClipboard()
    {
        // Nothing is changed if the clipboard content is not a WPF DataObject.
        if (Clipboard.GetDataObject() is not DataObject dataObject)
            return;

        // A new object is built, and only two items are carried over: the grid data under the
        // other key, and the plain text. Every other clipboard format is dropped.
        DataObject disguiseObject = new DataObject();

        object? data = dataObject.GetData(_originalPartialGridIdentity);
        if (data != null)
            disguiseObject.SetData(_disguisedPartialGridIdentity, data);
        if (dataObject.ContainsText())
            disguiseObject.SetText(dataObject.GetText());

        // Replaces the whole clipboard content with the rebuilt object.
        Clipboard.SetDataObject(disguiseObject);
    }

    /// <summary>
    /// Mirror of ConcealClipboard: it moves the data from the hidden key back to the original key
    /// and keeps the text.
    /// </summary>
    private static void RevealClipboard()
    {
        if (Clipboard.GetDataObject() is not DataObject dataObject)
            return;

        DataObject revealedObject = new DataObject();

        object? data = dataObject.GetData(_disguisedPartialGridIdentity);
        if (data != null)
            revealedObject.SetData(_originalPartialGridIdentity, data);
        if (dataObject.ContainsText())
            revealedObject.SetText(dataObject.GetText());

        Clipboard.SetDataObject(revealedObject);
    }

    /// <summary>
    /// The column-to-property mapping here must match the switch in SetResultProperty, or edits
    /// would land in the wrong property. Column 0 is written from Name but never read back.
    /// </summary>
    private void DoAddResult(Worksheet worksheet, int row, ResultViewModel result)
    {
        worksheet.Cells[row, 0].Data = result.Name;
        worksheet.Cells[row, 1].Data = result.Identifier;
        worksheet.Cells[row, 2].Data = result.Date;
        worksheet.Cells[row, 3].Data = result.AdditionalInformation;
        worksheet.Cells[row, 4].Data = result.RawNegativeControlOpticalDensity;
        worksheet.Cells[row, 5].Data = result.RawNegativeControlGamma;
        worksheet.Cells[row, 6].Data = result.RawTAntigenOpticalDensity;
        worksheet.Cells[row, 7].Data = result.RawTAntigenGamma;
        worksheet.Cells[row, 8].Data = result.RawPositiveControlOpticalDensity;
        worksheet.Cells[row, 9].Data = result.RawDeltaGamma;
        worksheet.Cells[row, 10].Data = result.Interpretation;
        worksheet.Cells[row, 11].Data = result.Conclusion;
        // Each row gets its own checkbox cell built around its view model.
        worksheet[row, 12] = new CheckBoxCell(result);
    }

    private void SaveToExcel()
    {
        ReoGridControl? reoGrid = AssociatedObject;
        if (reoGrid == null)
            return;
            
        Worksheet worksheet = reoGrid.CurrentWorksheet;
        // The plot is exported as a PNG at its width and height, cast to int, which truncates any
        // fractional part.
        AnalysisViewModel analysis = Igra.Accessors.SessionAccessor.Instance.Analysis;

        using MemoryStream stream = new MemoryStream();
        new OxyPlot.Wpf.PngExporter
        {
            Width = (int)analysis.Plot.Width,
            Height = (int)analysis.Plot.Height,
        }.Export(analysis.Plot, stream);
        // The exporter leaves the stream at the end of the image, so it is read back from the start.
        stream.Position = 0;
        // With BitmapCacheOption.OnLoad the image is decoded fully when it is created, so
        // disposing the memory stream at the end of the method does not affect it.
        ImageObject image = new ImageObject(
            System.Windows.Media.Imaging.BitmapFrame.Create(
                stream,
                System.Windows.Media.Imaging.BitmapCreateOptions.IgnoreImageCache,
                System.Windows.Media.Imaging.BitmapCacheOption.OnLoad))
        {
            Visible = false,
            Width = analysis.Plot.Width,
            Height = analysis.Plot.Height,
        };

        // The original size is recorded so the finally block can delete exactly the rows and
        // columns added here.
        int rows = worksheet.Rows;
        int cols = worksheet.Columns;

        try
        {
            _ignoreCellDataChanged = true;

            // The header texts are copied into a new row 0, so the exported file has a header
            // line; the data moves down to rows 1 to n.
            worksheet.InsertRows(0, 1);
            foreach (ColumnHeader header in worksheet.ColumnHeaders)
                worksheet.Cells[0, header.Index].Data = header.Text;

            // These extra rows and columns extend the sheet beyond the data before the image is
            // placed below it.
            worksheet.AppendRows(256);
            worksheet.AppendColumns(256);
            // With the header at row 0 and n results in rows 1 to n, row n+1 is the first free
            // row. Example: 4 results put the image's top-left corner at row 5, column 0.
            Rectangle plotBBox =
                worksheet.GetRangePhysicsBounds(new RangePosition(new CellPosition(Results!.Count + 1, 0)));
            image.Location = plotBBox.Location;
            worksheet.FloatingObjects.Add(image);

            App.GetService<IoService>().SaveReoGridToExcel(reoGrid);
        }
        finally
        {
            // Undo order matters. Example with rows=4 and cols=13: the sheet has grown to 261
            // rows; deleting row 0 leaves 260, and deleting 256 rows from index 4 leaves 4. The
            // columns go from 269 back to 13 the same way.
            worksheet.DeleteRows(0, 1);
            worksheet.FloatingObjects.Remove(image);
            worksheet.DeleteRows(rows, 256);
            worksheet.DeleteColumns(cols, 256);

            _ignoreCellDataChanged = false;
        }
    }

    private void Results_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        ReoGridControl? reoGrid = AssociatedObject;
        if (reoGrid == null)
            return;
            
        // Collection changes made while the sheet is being written in bulk are not mirrored.
        if (_ignoreCellDataChanged)
            return;

        Worksheet worksheet = reoGrid.CurrentWorksheet;

        switch (e.Action)
        {
            // New rows always go at the end of the sheet; e.NewStartingIndex is not read.
            case NotifyCollectionChangedAction.Add when e.NewItems != null:
                try
                {
                    _ignoreCellDataChanged = true;

                    // An empty collection leaves the blank row of SetupWorksheet; it is dropped so
                    // the first new item takes row 0.
                    if (worksheet.Rows > Results!.Count - e.NewItems.Count)
                        worksheet.DeleteRows(0, 1);
                    foreach (ResultViewModel item in e.NewItems)
                    {
                        worksheet.AppendRows(1);
                        int row = worksheet.Rows - 1;
                        worksheet.SetRowsHeight(row, 1, 30);
                        DoAddResult(worksheet, row, item);
                    }
                }
                finally
                {
                    _ignoreCellDataChanged = false;
                }
                
                break;
            // The rows are deleted at the collection's old index without raising the flag.
            // Replace, Move and Reset change nothing in the sheet.
            case NotifyCollectionChangedAction.Remove:
                worksheet.DeleteRows(e.OldStartingIndex, e.OldItems!.Count);
                break;
        }
    }

    private void Worksheet_CellDataChanged(object sender, CellEventArgs e)
    {
        Cell cell = e.Cell;
        if (cell == null)
            return;

        // The cell can be null, and then nothing is written back.
        SetResultProperty(cell);
    }

    private void Worksheet_RangeDataChanged(object sender, RangeEventArgs e)
    {
        Worksheet? worksheet = AssociatedObject?.CurrentWorksheet;
        if (worksheet == null)
            return;
            
        // Both bounds are inclusive. Example: pasting a 2-by-3 block makes 6 calls, one per cell.
        for (int row = e.Range.Row; row <= e.Range.EndRow; ++row)
        for (int col = e.Range.Col; col <= e.Range.EndCol; ++col)
            SetResultProperty(worksheet.Cells[row, col]);
    }
    
    private void SetResultProperty(Cell cell)
    {
        if (_ignoreCellDataChanged)
            return;

        ObservableCollection<ResultViewModel>? viewModels = Results;
        int row = cell.Row;
        int col = cell.Column;
        // Rows at or beyond the collection's count, such as the blank placeholder row, are
        // ignored.
        if (viewModels?.Count <= row)
            return;

        // DisplayText is stored, which is the text as shown after any column format. Example: 0.5
        // in a column formatted to 4 decimals reaches the view model as "0.5000". Columns 0 and
        // 12, and any column past 11, fall through without a change.
        ResultViewModel result = viewModels![row];
        switch (col)
        {
            case 1:
                result.Identifier = cell.DisplayText;
                break;
            case 2:
                result.Date = cell.DisplayText;
                break;
            case 3:
                result.AdditionalInformation = cell.DisplayText;
                break;
            case 4:
                result.RawNegativeControlOpticalDensity = cell.DisplayText;
                break;
            case 5:
                result.RawNegativeControlGamma = cell.DisplayText;
                break;
            case 6:
                result.RawTAntigenOpticalDensity = cell.DisplayText;
                break;
            case 7:
                result.RawTAntigenGamma = cell.DisplayText;
                break;
            case 8:
                result.RawPositiveControlOpticalDensity = cell.DisplayText;
                break;
            case 9:
                result.RawDeltaGamma = cell.DisplayText;
                break;
            case 10:
                result.Interpretation = cell.DisplayText;
                break;
            case 11:
                result.Conclusion = cell.DisplayText;
                break;
        }
    }

    /// <summary>
    /// Results has no default value, and its callback moves the collection handler and reloads the
    /// rows.
    /// </summary>
    public static readonly DependencyProperty ResultsProperty = DependencyProperty.Register(nameof(Results),
        typeof(ObservableCollection<ResultViewModel>), typeof(ReoGridResultsBehavior),
        new FrameworkPropertyMetadata(OnResultsChanged));
    /// <summary>
    /// The default is null, so there is no subscription until a stream is bound.
    /// </summary>
    public static readonly DependencyProperty SaveToExcelObservableProperty = DependencyProperty.Register(
        nameof(SaveToExcelObservable), typeof(IObservable<Unit>), typeof(ReoGridResultsBehavior),
        new PropertyMetadata(null, OnSaveToExcelObservableChanged));
}
