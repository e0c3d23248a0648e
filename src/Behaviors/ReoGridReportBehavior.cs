/*
 * Builds a printable test-report form inside a ReoGrid control when the control loads, and runs
 * print and Excel export when bound observables fire. On Loaded it restyles the control, sets
 * fixed column widths, then fills the sheet in one of three layouts picked from the bound Results
 * and the ByName/ByList flags: an empty form, one 22-row form per result with page breaks between
 * them, or a single form whose table grows by one row per result. Header fields come from
 * SessionAccessor.Instance.Information in every layout. The two subscription fields are the only
 * mutable state; each is replaced whenever its observable changes and disposed on detach.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Reactive;
using System.Reactive.Disposables;
using System.Text;
using System.Windows;
using Igra.Accessors;
using Igra.Services;
using Igra.ViewModels;
using Microsoft.Xaml.Behaviors;
using unvell.ReoGrid;
using unvell.ReoGrid.Drawing;
using unvell.ReoGrid.IO;
using Cell = unvell.ReoGrid.Cell;
using SolidColor = unvell.ReoGrid.Graphics.SolidColor;
using WorksheetRangeStyle = unvell.ReoGrid.WorksheetRangeStyle;

namespace Igra.Behaviors;

/// <summary>
/// Attached to a ReoGridControl in XAML. All layout work happens in the Loaded handler, so values
/// bound before the control loads (Results, ByName, ByList) are the ones used; later changes to
/// them do not rebuild the sheet.
/// </summary>
public class ReoGridReportBehavior : Behavior<ReoGridControl>
{
    /// <summary>
    /// When true and Results is non-empty, ApplyResults writes one full form per result; this check
    /// runs before ByList, so it wins when both are set.
    /// </summary>
    public static readonly DependencyProperty ByNameProperty =
        DependencyProperty.Register(nameof(ByName), typeof(bool), typeof(ReoGridReportBehavior));

    /// <summary>
    /// Used only when ByName is false and Results is non-empty: a single form with one table row
    /// per result.
    /// </summary>
    public static readonly DependencyProperty ByListProperty =
        DependencyProperty.Register(nameof(ByList), typeof(bool), typeof(ReoGridReportBehavior));

    /// <summary>
    /// Read once in ApplyResults during Loaded. Its Count is read there, so it must be non-null by
    /// then; an empty collection gives the blank form.
    /// </summary>
    public static readonly DependencyProperty ResultsProperty =
        DependencyProperty.Register(nameof(Results), typeof(ObservableCollection<ResultViewModel>),
            typeof(ReoGridReportBehavior));

    /// <summary>
    /// Each value pushed by this observable triggers Print. The change callback re-subscribes, so
    /// replacing the bound observable drops the old subscription.
    /// </summary>
    public static readonly DependencyProperty PrintObservableProperty =
        DependencyProperty.Register(
            nameof(PrintObservable),
            typeof(IObservable<Unit>), typeof(ReoGridReportBehavior),
            new PropertyMetadata(null, OnPrintObservableChanged));

    /// <summary>
    /// Each value pushed by this observable triggers SaveToExcel, with the same
    /// re-subscribe-on-change handling as PrintObservable.
    /// </summary>
    public static readonly DependencyProperty SaveToExcelObservableProperty =
        DependencyProperty.Register(nameof(SaveToExcelObservable),
            typeof(IObservable<Unit>), typeof(ReoGridReportBehavior),
            new PropertyMetadata(null, OnSaveToExcelObservableChanged));

    /// <summary>
    /// Holds the current PrintObservable subscription; null when nothing is bound or before any
    /// subscribe call has run.
    /// </summary>
    private IDisposable? _printSubscription;
    private IDisposable? _saveToExcelSubscription;

    public bool ByName
    {
        get => (bool)GetValue(ByNameProperty);
        set => SetValue(ByNameProperty, value);
    }

    public bool ByList
    {
        get => (bool)GetValue(ByListProperty);
        set => SetValue(ByListProperty, value);
    }

    public ObservableCollection<ResultViewModel> Results
    {
        get => (ObservableCollection<ResultViewModel>)GetValue(ResultsProperty);
        set => SetValue(ResultsProperty, value);
    }

    public IObservable<Unit> PrintObservable
    {
        get => (IObservable<Unit>)GetValue(PrintObservableProperty);
        set => SetValue(PrintObservableProperty, value);
    }

    public IObservable<Unit> SaveToExcelObservable
    {
        get => (IObservable<Unit>)GetValue(SaveToExcelObservableProperty);
        set => SetValue(SaveToExcelObservableProperty, value);
    }

    /// <summary>
    /// Property-changed callbacks are static, so this recovers the instance and re-subscribes it;
    /// the type check guards against the callback firing for an unrelated owner.
    /// </summary>
    private static void OnPrintObservableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not ReoGridReportBehavior behavior)
        {
            return;
        }

        behavior.ResubscribeToPrintObservable();
    }
    
    private static void OnSaveToExcelObservableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not ReoGridReportBehavior behavior)
        {
            return;
        }

        behavior.ResubscribeToSaveToExcelObservable();
    }

    /// <summary>
    /// Layout is deferred to Loaded so that CurrentWorksheet exists and bound properties have had
    /// their values applied.
    /// </summary>
    protected override void OnAttached()
    {
        AssociatedObject.Loaded += ReoGrid_Loaded;
    }
    
    /// <summary>
    /// Disposing stops further print or save calls from reaching a control that is no longer
    /// attached.
    /// </summary>
    protected override void OnDetaching()
    {
        _printSubscription?.Dispose();
        _saveToExcelSubscription?.Dispose();
    }

    /// <summary>
    /// Runs the setup steps in a fixed order: control style and worksheet settings first (which
    /// also shrink the sheet to one row), then column widths, then content, which relies on those
    /// widths and on starting from an empty sheet.
    /// </summary>
    private void ReoGrid_Loaded(object? sender, RoutedEventArgs e)
    {
        // Unhooked on first run so that a later Loaded (for example after the control is re-added
        // to the visual tree) does not append a second copy of the report.
        AssociatedObject.Loaded -= ReoGrid_Loaded;
        SetupWorksheet();
        SetupColumns();
        ApplyResults();
        // Subscribing here as well as in the change callbacks covers observables bound before
        // attachment; dispose-then-subscribe keeps this from stacking a second subscription.
        ResubscribeToPrintObservable();
        ResubscribeToSaveToExcelObservable();
    }
    
    /// <summary>
    /// Disposes the old subscription before taking a new one so at most one print subscription is
    /// live; if PrintObservable is null the field becomes null and nothing is subscribed.
    /// </summary>
    private void ResubscribeToPrintObservable()
    {
        _printSubscription?.Dispose();
        _printSubscription = PrintObservable?.Subscribe(_ => Print());
    }
    
    private void ResubscribeToSaveToExcelObservable()
    {
        _saveToExcelSubscription?.Dispose();
        _saveToExcelSubscription = SaveToExcelObservable?.Subscribe(_ => SaveToExcel());
    }

    /// <summary>
    /// Applies a control style and sheet settings that make the grid look like a static document
    /// rather than an editable spreadsheet.
    /// </summary>
    private void SetupWorksheet()
    {
        var control = AssociatedObject;
        // Starts from the library's default style and overrides only the header, background and
        // selection colours listed below; any colour not set here keeps its default.
        var controlStyle = ControlAppearanceStyle.CreateDefaultControlStyle();
        // Header backgrounds, splitters and hover/selected states are set to opaque white (alpha
        // 255) so the row header area blends into the white page.
        controlStyle[ControlAppearanceColors.LeadHeadNormal] = SolidColor.FromArgb(255, 255, 255, 255);
        controlStyle[ControlAppearanceColors.LeadHeadHover] = SolidColor.FromArgb(255, 255, 255, 255);
        controlStyle[ControlAppearanceColors.LeadHeadSelected] = SolidColor.FromArgb(255, 255, 255, 255);
        controlStyle[ControlAppearanceColors.ColHeadSplitter] = SolidColor.FromArgb(255, 255, 255, 255);
        controlStyle[ControlAppearanceColors.ColHeadNormalStart] = SolidColor.FromArgb(255, 255, 255, 255);
        controlStyle[ControlAppearanceColors.ColHeadNormalEnd] = SolidColor.FromArgb(255, 255, 255, 255);
        controlStyle[ControlAppearanceColors.ColHeadHoverStart] = SolidColor.FromArgb(255, 255, 255, 255);
        controlStyle[ControlAppearanceColors.ColHeadHoverEnd] = SolidColor.FromArgb(255, 255, 255, 255);
        controlStyle[ControlAppearanceColors.ColHeadSelectedStart] = SolidColor.FromArgb(255, 255, 255, 255);
        controlStyle[ControlAppearanceColors.ColHeadSelectedEnd] = SolidColor.FromArgb(255, 255, 255, 255);
        controlStyle[ControlAppearanceColors.ColHeadFullSelectedStart] = SolidColor.FromArgb(255, 255, 255, 255);
        controlStyle[ControlAppearanceColors.ColHeadFullSelectedEnd] = SolidColor.FromArgb(255, 255, 255, 255);
        // Invalid-state header fills and header text are set to opaque black.
        controlStyle[ControlAppearanceColors.ColHeadInvalidStart] = SolidColor.FromArgb(255, 0, 0, 0);
        controlStyle[ControlAppearanceColors.ColHeadInvalidEnd] = SolidColor.FromArgb(255, 0, 0, 0);
        controlStyle[ControlAppearanceColors.ColHeadText] = SolidColor.FromArgb(255, 0, 0, 0);
        controlStyle[ControlAppearanceColors.RowHeadSplitter] = SolidColor.FromArgb(255, 255, 255, 255);
        controlStyle[ControlAppearanceColors.RowHeadNormal] = SolidColor.FromArgb(255, 255, 255, 255);
        controlStyle[ControlAppearanceColors.RowHeadHover] = SolidColor.FromArgb(255, 255, 255, 255);
        controlStyle[ControlAppearanceColors.GridBackground] = SolidColor.FromArgb(255, 255, 255, 255);
        // The selection outline is a light grey, drawn 2 wide by the SelectionBorderWidth set
        // below.
        controlStyle[ControlAppearanceColors.SelectionBorder] = SolidColor.FromArgb(255, 191, 191, 191);
        controlStyle[ControlAppearanceColors.RowHeadSelected] = SolidColor.FromArgb(255, 255, 255, 255);
        controlStyle[ControlAppearanceColors.RowHeadFullSelected] = SolidColor.FromArgb(255, 255, 255, 255);
        controlStyle[ControlAppearanceColors.RowHeadInvalid] = SolidColor.FromArgb(255, 0, 0, 0);
        controlStyle[ControlAppearanceColors.RowHeadText] = SolidColor.FromArgb(255, 0, 0, 0);
        controlStyle.SelectionBorderWidth = 2;

        // The style only takes effect once assigned back to the control.
        control.ControlStyle = controlStyle;

        var worksheet = control.CurrentWorksheet;
        // Column letters are hidden, and wheel zoom, page-break dragging, editing and row/column
        // resizing are all switched off so users cannot alter the fixed layout.
        worksheet.SetSettings(WorksheetSettings.View_ShowColumnHeader, false);
        worksheet.SetSettings(WorksheetSettings.Behavior_MouseWheelToZoom, false);
        worksheet.SetSettings(WorksheetSettings.Behavior_AllowUserChangingPageBreaks, false);
        worksheet.SetSettings(WorksheetSettings.Edit_Readonly, true);
        worksheet.SetSettings(WorksheetSettings.Edit_AllowAdjustRowHeight, false);
        worksheet.SetSettings(WorksheetSettings.Edit_AllowAdjustColumnWidth, false);
        // FocusRect draws only an outline around the selection rather than a filled highlight.
        worksheet.SelectionStyle = WorksheetSelectionStyle.FocusRect;
        // Sets Times New Roman 11 as the base font for the whole sheet; the Flag tells ReoGrid
        // that only font name and size are being applied, leaving other style parts unchanged.
        // Cells that set FontSize later override this.
        worksheet.SetRangeStyles(RangePosition.EntireRange, new WorksheetRangeStyle
        {
            Flag = PlainStyleFlag.FontName | PlainStyleFlag.FontSize,
            FontName = "Times New Roman",
            FontSize = 11
        });
        // Cuts the sheet down to a single row so each layout method can size it exactly with its
        // own SetRows call.
        worksheet.SetRows(1);
    }

    /// <summary>
    /// Column widths the form layouts depend on: column 0 is an outer margin, column 1 a gap inside
    /// the border, and columns 2 to 9 carry the content. The widths add up to 756.
    /// </summary>
    private void SetupColumns()
    {
        var worksheet = AssociatedObject.CurrentWorksheet;
        // Arguments are start column, column count and width, so each call sizes exactly one
        // column.
        worksheet.SetColumnsWidth(0, 1, 3);
        worksheet.SetColumnsWidth(1, 1, 13);
        worksheet.SetColumnsWidth(2, 1, 64);
        worksheet.SetColumnsWidth(3, 1, 152);
        worksheet.SetColumnsWidth(4, 1, 94);
        worksheet.SetColumnsWidth(5, 1, 64);
        worksheet.SetColumnsWidth(6, 1, 75);
        worksheet.SetColumnsWidth(7, 1, 72);
        worksheet.SetColumnsWidth(8, 1, 92);
        worksheet.SetColumnsWidth(9, 1, 127);
    }

    /// <summary>
    /// Picks a layout. No results gives the blank form; otherwise ByName takes precedence over
    /// ByList. If Results is non-empty and neither flag is set, nothing is written and the sheet
    /// keeps the single row left by SetupWorksheet.
    /// </summary>
    private void ApplyResults()
    {
        if (Results.Count == 0)
        {
            DoAddBlankReport();
            return;
        }

        if (ByName)
        {
            // Shared cursor passed by ref; each DoAddReportByName call moves it 22 rows forward,
            // so result k starts at row 22·k (0, 22, 44, …).
            var row = 0;
            foreach (var result in Results)
            {
                DoAddReportByName(result, ref row);
            }

            return;
        }

        if (ByList)
        {
            DoAddReportByList(Results);
        }
    }

    /// <summary>
    /// Prints by writing the sheet to a temporary .xlsx and handing it to the operating system's
    /// "print" verb, so output depends on whichever application is registered to print .xlsx files.
    /// </summary>
    private void Print()
    {
        var control = AssociatedObject;
        var worksheet = control.CurrentWorksheet;

        // A new GUID per call gives each print job its own file name in the user's temp folder.
        var path = Path.GetTempPath() + Guid.NewGuid() + ".xlsx";

        // Saves the whole control, so every worksheet in the workbook is included in the printed
        // file.
        control.Save(path, FileFormat.Excel2007, Encoding.UTF8);

        // UseShellExecute is required for a Verb to be honoured; the path is a document, not an
        // executable, so the shell resolves the handler.
        using var process = new Process
        {
            StartInfo = { UseShellExecute = true, FileName = path, CreateNoWindow = true, Verb = "print" }
        };

        // Start returns once the handler is launched; the using only releases this Process object
        // and does not wait for or stop the printing application.
        process.Start();
    }

    /// <summary>
    /// Delegates the actual export to IoService, resolved from the application's service container
    /// at call time.
    /// </summary>
    private void SaveToExcel()
    {
        // Returns quietly if the behavior has been detached and there is no control to save.
        if (AssociatedObject is not { } reoGridControl)
        {
            return;
        }

        var ioService = App.GetService<IoService>();
        ioService.SaveReoGridToExcel(reoGridControl);
    }

    /// <summary>
    /// Writes a single form with the same 22-row layout as DoAddReportByName but with an empty data
    /// row, so it can be filled in by hand. Row map: 0 top margin, 2 organization, 3 its caption, 4
    /// title, 5 test, 7 batch, 9 study date, 11 results heading, 13 table header, 14 empty data
    /// row, 16 reference notes, 18 signature row, 20 stamp line, with spacer rows between.
    /// </summary>
    private void DoAddBlankReport()
    {
        var worksheet = AssociatedObject.CurrentWorksheet;
        // Information supplies the organization, test, batch, date and operator name printed on
        // the form.
        var information = SessionAccessor.Instance.Information;

        // Sizes the sheet to exactly the 22 rows (0 to 21) the steps below fill.
        worksheet.SetRows(22);

        var row = 0;
        // Outer frame: rows 1 to 20 and columns 1 to 9, leaving row 0, row 21 and column 0 outside
        // it as margins.
        worksheet.SetRangeBorders(new RangePosition(row + 1, 1, 20, 9), BorderPositions.Outside,
            new RangeBorderStyle { Color = SolidColor.Black, Style = BorderLineStyle.Solid });
        // Table grid: rows 13 and 14 (header plus one data row), columns 2 to 9, with every cell
        // edge drawn.
        worksheet.SetRangeBorders(new RangePosition(row + 13, 2, 2, 8), BorderPositions.All,
            new RangeBorderStyle { Color = SolidColor.Black, Style = BorderLineStyle.Solid });
        // Signature line: bottom edge of columns 4 to 7 on row 18, between the "Врач КДЛ" label in
        // column 2 and the operator name in column 9. All three border ranges are fixed offsets,
        // so moving or adding rows below means updating them too.
        worksheet.SetRangeBorders(new RangePosition(row + 18, 4, 1, 4), BorderPositions.Bottom,
            new RangeBorderStyle { Color = SolidColor.Black, Style = BorderLineStyle.Solid });

        // Post-increment sizes row 0 and advances the cursor, which is why the next line uses row
        // - 1.
        worksheet.SetRowsHeight(row++, 1, 4);
        // Turning off auto height keeps the fixed pixel height from being recalculated when
        // content or wrapped text is placed in the row; every row in the form gets the same
        // treatment.
        worksheet.RowHeaders[row - 1].IsAutoHeight = false;

        worksheet.SetRowsHeight(row++, 1, 20);
        worksheet.RowHeaders[row - 1].IsAutoHeight = false;

        worksheet.SetRowsHeight(row, 1, 21);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        // Merges columns 2 to 9 of this row into one cell so the organization name can be centred
        // across the full form width.
        worksheet.MergeRange(row, 2, 1, 8);
        worksheet.Cells[row, 2].Data = information.Organization;
        worksheet.Cells[row, 2].Style.HAlign = ReoGridHorAlign.Center;
        worksheet.Cells[row, 2].Style.FontSize = 12;
        worksheet.Cells[row, 2].Style.Underline = true;
        row++;

        // Caption row under the organization line, in small italic text aligned to the top so it
        // sits close to the line above.
        worksheet.SetRowsHeight(row, 1, 20);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        worksheet.MergeRange(row, 2, 1, 8);
        worksheet.Cells[row, 2].Data = "название организации (лаборатории)";
        worksheet.Cells[row, 2].Style.HAlign = ReoGridHorAlign.Center;
        worksheet.Cells[row, 2].Style.VAlign = ReoGridVerAlign.Top;
        worksheet.Cells[row, 2].Style.FontSize = 9;
        worksheet.Cells[row, 2].Style.Italic = true;
        row++;

        // Title row: bold, size 14, centred in a 43-high row across columns 2 to 9.
        worksheet.SetRowsHeight(row, 1, 43);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        worksheet.MergeRange(row, 2, 1, 8);
        worksheet.Cells[row, 2].Data = "ЗАКЛЮЧЕНИЕ О ПРОВЕДЕННОМ ИССЛЕДОВАНИИ";
        worksheet.Cells[row, 2].Style.HAlign = ReoGridHorAlign.Center;
        worksheet.Cells[row, 2].Style.VAlign = ReoGridVerAlign.Middle;
        worksheet.Cells[row, 2].Style.FontSize = 14;
        worksheet.Cells[row, 2].Style.Bold = true;
        row++;

        // The test description has a 107-high row: the label sits in column 2 and the text goes
        // into columns 3 to 9 merged, wrapping by word and aligned to the top.
        worksheet.SetRowsHeight(row, 1, 107);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        worksheet.Cells[row, 2].Data = "Тест:";
        worksheet.Cells[row, 2].Style.VAlign = ReoGridVerAlign.Top;
        worksheet.Cells[row, 2].Style.Bold = true;
        worksheet.MergeRange(row, 3, 1, 7);
        worksheet.Cells[row, 3].Data = information.Test;
        worksheet.Cells[row, 3].Style.VAlign = ReoGridVerAlign.Top;
        worksheet.Cells[row, 3].Style.TextWrap = TextWrapMode.WordBreak;
        row++;

        // 6-high spacer rows separate the label lines that follow.
        worksheet.SetRowsHeight(row, 1, 6);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        row++;

        // Batch and study date put the label in column 2 and the value in column 4, skipping the
        // wide column 3 so values line up under the table's date column.
        worksheet.SetRowsHeight(row, 1, 20);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        worksheet.Cells[row, 2].Data = "Серия:";
        worksheet.Cells[row, 2].Style.Bold = true;
        worksheet.Cells[row, 4].Data = information.Batch;
        row++;

        worksheet.SetRowsHeight(row, 1, 6);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        row++;

        worksheet.SetRowsHeight(row, 1, 20);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        worksheet.Cells[row, 2].Data = "Дата исследования:";
        worksheet.Cells[row, 2].Style.Bold = true;
        worksheet.Cells[row, 4].Data = information.Date;
        row++;

        worksheet.SetRowsHeight(row, 1, 6);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        row++;

        // Heading for the table, followed by a spacer and then the 80-high header row.
        worksheet.SetRowsHeight(row, 1, 20);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        worksheet.Cells[row, 2].Data = "Результаты исследования:";
        worksheet.Cells[row, 2].Style.Bold = true;
        row++;

        worksheet.SetRowsHeight(row, 1, 6);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        row++;

        // Table header. Columns 2 and 3 are merged for the patient identifier; columns 4 to 9 each
        // take one heading on a light grey (242, 242, 242) fill. Headings with "\n" also enable
        // word-break wrapping so the embedded line breaks are shown.
        worksheet.SetRowsHeight(row, 1, 80);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        worksheet.MergeRange(row, 2, 1, 2);
        worksheet.Cells[row, 2].Data = "Пациент";
        worksheet.Cells[row, 2].Style.HAlign = ReoGridHorAlign.Center;
        worksheet.Cells[row, 2].Style.VAlign = ReoGridVerAlign.Middle;
        worksheet.Cells[row, 2].Style.BackColor = SolidColor.FromArgb(242, 242, 242);
        worksheet.Cells[row, 4].Data = "Дата\nсдачи крови";
        worksheet.Cells[row, 4].Style.TextWrap = TextWrapMode.WordBreak;
        worksheet.Cells[row, 4].Style.HAlign = ReoGridHorAlign.Center;
        worksheet.Cells[row, 4].Style.VAlign = ReoGridVerAlign.Middle;
        worksheet.Cells[row, 4].Style.BackColor = SolidColor.FromArgb(242, 242, 242);
        worksheet.Cells[row, 5].Data = "ОП ОКО";
        worksheet.Cells[row, 5].Style.HAlign = ReoGridHorAlign.Center;
        worksheet.Cells[row, 5].Style.VAlign = ReoGridVerAlign.Middle;
        worksheet.Cells[row, 5].Style.BackColor = SolidColor.FromArgb(242, 242, 242);
        worksheet.Cells[row, 6].Data = "ОП Т-\nАнтиген";
        worksheet.Cells[row, 6].Style.TextWrap = TextWrapMode.WordBreak;
        worksheet.Cells[row, 6].Style.HAlign = ReoGridHorAlign.Center;
        worksheet.Cells[row, 6].Style.VAlign = ReoGridVerAlign.Middle;
        worksheet.Cells[row, 6].Style.BackColor = SolidColor.FromArgb(242, 242, 242);
        worksheet.Cells[row, 7].Data = "ОП ПКО";
        worksheet.Cells[row, 7].Style.HAlign = ReoGridHorAlign.Center;
        worksheet.Cells[row, 7].Style.VAlign = ReoGridVerAlign.Middle;
        worksheet.Cells[row, 7].Style.BackColor = SolidColor.FromArgb(242, 242, 242);
        // The trailing asterisk on this heading points to the reference-value note placed further
        // down the form.
        worksheet.Cells[row, 8].Data = "ΔИНФ-γ\n(Т-антиген -\nОКО), пг/мл*";
        worksheet.Cells[row, 8].Style.TextWrap = TextWrapMode.WordBreak;
        worksheet.Cells[row, 8].Style.HAlign = ReoGridHorAlign.Center;
        worksheet.Cells[row, 8].Style.VAlign = ReoGridVerAlign.Middle;
        worksheet.Cells[row, 8].Style.BackColor = SolidColor.FromArgb(242, 242, 242);
        worksheet.Cells[row, 9].Data = "Результат";
        worksheet.Cells[row, 9].Style.HAlign = ReoGridHorAlign.Center;
        worksheet.Cells[row, 9].Style.VAlign = ReoGridVerAlign.Middle;
        worksheet.Cells[row, 9].Style.BackColor = SolidColor.FromArgb(242, 242, 242);
        row++;

        // The single data row of the blank form: only the patient cells are merged and no values
        // are written.
        worksheet.SetRowsHeight(row, 1, 20);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        worksheet.MergeRange(row, 2, 1, 2);
        row++;

        // Spacer, then a 105-high row holding the reference-value note across columns 2 to 9.
        worksheet.SetRowsHeight(row, 1, 10);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        row++;

        worksheet.SetRowsHeight(row, 1, 105);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        worksheet.MergeRange(row, 2, 1, 8);
        // RichText builds the note as a run of styled segments: NewLine starts a new line and
        // Italic sets only the organism name in italics. Its own default font mirrors the sheet
        // font set in SetupWorksheet.
        worksheet.Cells[row, 2].Data = new RichText
        {
            DefaultFontName = "Times New Roman",
            DefaultFontSize = 11,
            DefaultParagraphSpacing = 1.1,
            DefaultLineHeight = 1.1,
            VerticalAlignment = ReoGridVerAlign.Top,
            TextWrap = TextWrapMode.WordBreak
        }
            .Regular("*) Референтные значения:")
            .NewLine().Regular("ответ менее 8 пг/мл интерферона-гамма (ИНФ-γ) - результат отрицательный, инфекция ")
            .Italic("M. tuberculosis")
            .Regular(" маловероятна;")
            .NewLine().Regular(
                "от 8 до 9 пг/мл - результат промежуточный, рекомендуется повторить анализ через 1 мес.;")
            .NewLine().Regular("9 и более пг/мл - результат положительный, инфекция ")
            .Italic("M. tuberculosis")
            .Regular(" вероятна.");
        // Cell-level alignment and wrapping are set alongside the RichText's own settings so the
        // cell style matches the rich text layout.
        worksheet.Cells[row, 2].Style.VAlign = ReoGridVerAlign.Top;
        worksheet.Cells[row, 2].Style.TextWrap = TextWrapMode.WordBreak;
        row++;

        worksheet.SetRowsHeight(row, 1, 20);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        row++;

        // Signature row (row 18): label in column 2, operator name in column 9, with the bottom
        // border from the start of the method forming the line between them.
        worksheet.SetRowsHeight(row, 1, 20);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        worksheet.Cells[row, 2].Data = "Врач КДЛ";
        worksheet.Cells[row, 9].Data = information.OperatorName;
        row++;

        worksheet.SetRowsHeight(row, 1, 20);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        row++;

        // Stamp-placement line, in italics, then a 10-high bottom margin as row 21.
        worksheet.SetRowsHeight(row, 1, 20);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        worksheet.Cells[row, 2].Data = "м.п.";
        worksheet.Cells[row, 2].Style.Italic = true;
        row++;

        worksheet.SetRowsHeight(row, 1, 10);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        row++;
    }

    /// <summary>
    /// Appends one complete form for a single result starting at the given row and leaves row
    /// pointing just past it, 22 rows later. The layout and row offsets are the same as
    /// DoAddBlankReport; the difference is that the data row holds this result and a page break
    /// follows the block. Example: called with row = 22 for the second result, it grows the sheet
    /// to 44 rows, frames rows 23 to 42, draws the table on rows 35 and 36, and returns with row =
    /// 44.
    /// </summary>
    private void DoAddReportByName(ResultViewModel result, ref int row)
    {
        var worksheet = AssociatedObject.CurrentWorksheet;
        var information = SessionAccessor.Instance.Information;

        // Grows the sheet just enough for this block; because calls run in order with row at the
        // current end, the final row count is 22 times the number of results.
        worksheet.SetRows(row + 22);

        // One border style object is shared by all three ranges below, since they use the same
        // colour and line style.
        var rangeBorderStyle = new RangeBorderStyle { Color = SolidColor.Black, Style = BorderLineStyle.Solid };
        // The borders use offsets from the block's first row, so they depend on the block keeping
        // exactly the same row sequence as below.
        worksheet.SetRangeBorders(new RangePosition(row + 1, 1, 20, 9), BorderPositions.Outside,
            rangeBorderStyle);
        worksheet.SetRangeBorders(new RangePosition(row + 13, 2, 2, 8), BorderPositions.All,
            rangeBorderStyle);
        worksheet.SetRangeBorders(new RangePosition(row + 18, 4, 1, 4), BorderPositions.Bottom,
            rangeBorderStyle);

        worksheet.SetRowsHeight(row++, 1, 4);
        worksheet.RowHeaders[row - 1].IsAutoHeight = false;

        worksheet.SetRowsHeight(row++, 1, 20);
        worksheet.RowHeaders[row - 1].IsAutoHeight = false;

        worksheet.SetRowsHeight(row, 1, 21);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        worksheet.MergeRange(row, 2, 1, 8);
        worksheet.Cells[row, 2].Data = information.Organization;
        worksheet.Cells[row, 2].Style.HAlign = ReoGridHorAlign.Center;
        worksheet.Cells[row, 2].Style.FontSize = 12;
        worksheet.Cells[row, 2].Style.Underline = true;
        row++;

        worksheet.SetRowsHeight(row, 1, 20);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        worksheet.MergeRange(row, 2, 1, 8);
        worksheet.Cells[row, 2].Data = "название организации (лаборатории)";
        worksheet.Cells[row, 2].Style.HAlign = ReoGridHorAlign.Center;
        worksheet.Cells[row, 2].Style.VAlign = ReoGridVerAlign.Top;
        worksheet.Cells[row, 2].Style.FontSize = 9;
        worksheet.Cells[row, 2].Style.Italic = true;
        row++;

        worksheet.SetRowsHeight(row, 1, 43);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        worksheet.MergeRange(row, 2, 1, 8);
        worksheet.Cells[row, 2].Data = "ЗАКЛЮЧЕНИЕ О ПРОВЕДЕННОМ ИССЛЕДОВАНИИ";
        worksheet.Cells[row, 2].Style.HAlign = ReoGridHorAlign.Center;
        worksheet.Cells[row, 2].Style.VAlign = ReoGridVerAlign.Middle;
        worksheet.Cells[row, 2].Style.FontSize = 14;
        worksheet.Cells[row, 2].Style.Bold = true;
        row++;

        worksheet.SetRowsHeight(row, 1, 107);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        worksheet.Cells[row, 2].Data = "Тест:";
        worksheet.Cells[row, 2].Style.VAlign = ReoGridVerAlign.Top;
        worksheet.Cells[row, 2].Style.Bold = true;
        worksheet.MergeRange(row, 3, 1, 7);
        worksheet.Cells[row, 3].Data = information.Test;
        worksheet.Cells[row, 3].Style.VAlign = ReoGridVerAlign.Top;
        worksheet.Cells[row, 3].Style.TextWrap = TextWrapMode.WordBreak;
        row++;

        worksheet.SetRowsHeight(row, 1, 6);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        row++;

        worksheet.SetRowsHeight(row, 1, 20);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        worksheet.Cells[row, 2].Data = "Серия:";
        worksheet.Cells[row, 2].Style.Bold = true;
        worksheet.Cells[row, 4].Data = information.Batch;
        row++;

        worksheet.SetRowsHeight(row, 1, 6);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        row++;

        worksheet.SetRowsHeight(row, 1, 20);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        worksheet.Cells[row, 2].Data = "Дата исследования:";
        worksheet.Cells[row, 2].Style.Bold = true;
        worksheet.Cells[row, 4].Data = information.Date;
        row++;

        worksheet.SetRowsHeight(row, 1, 6);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        row++;

        worksheet.SetRowsHeight(row, 1, 20);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        worksheet.Cells[row, 2].Data = "Результаты исследования:";
        worksheet.Cells[row, 2].Style.Bold = true;
        row++;

        worksheet.SetRowsHeight(row, 1, 6);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        row++;

        worksheet.SetRowsHeight(row, 1, 80);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        worksheet.MergeRange(row, 2, 1, 2);
        worksheet.Cells[row, 2].Data = "Пациент";
        worksheet.Cells[row, 2].Style.HAlign = ReoGridHorAlign.Center;
        worksheet.Cells[row, 2].Style.VAlign = ReoGridVerAlign.Middle;
        worksheet.Cells[row, 2].Style.BackColor = SolidColor.FromArgb(242, 242, 242);
        worksheet.Cells[row, 4].Data = "Дата\nсдачи крови";
        worksheet.Cells[row, 4].Style.TextWrap = TextWrapMode.WordBreak;
        worksheet.Cells[row, 4].Style.HAlign = ReoGridHorAlign.Center;
        worksheet.Cells[row, 4].Style.VAlign = ReoGridVerAlign.Middle;
        worksheet.Cells[row, 4].Style.BackColor = SolidColor.FromArgb(242, 242, 242);
        worksheet.Cells[row, 5].Data = "ОП ОКО";
        worksheet.Cells[row, 5].Style.HAlign = ReoGridHorAlign.Center;
        worksheet.Cells[row, 5].Style.VAlign = ReoGridVerAlign.Middle;
        worksheet.Cells[row, 5].Style.BackColor = SolidColor.FromArgb(242, 242, 242);
        worksheet.Cells[row, 6].Data = "ОП Т-\nАнтиген";
        worksheet.Cells[row, 6].Style.TextWrap = TextWrapMode.WordBreak;
        worksheet.Cells[row, 6].Style.HAlign = ReoGridHorAlign.Center;
        worksheet.Cells[row, 6].Style.VAlign = ReoGridVerAlign.Middle;
        worksheet.Cells[row, 6].Style.BackColor = SolidColor.FromArgb(242, 242, 242);
        worksheet.Cells[row, 7].Data = "ОП ПКО";
        worksheet.Cells[row, 7].Style.HAlign = ReoGridHorAlign.Center;
        worksheet.Cells[row, 7].Style.VAlign = ReoGridVerAlign.Middle;
        worksheet.Cells[row, 7].Style.BackColor = SolidColor.FromArgb(242, 242, 242);
        worksheet.Cells[row, 8].Data = "ΔИНФ-γ\n(Т-антиген -\nОКО), пг/мл*";
        worksheet.Cells[row, 8].Style.TextWrap = TextWrapMode.WordBreak;
        worksheet.Cells[row, 8].Style.HAlign = ReoGridHorAlign.Center;
        worksheet.Cells[row, 8].Style.VAlign = ReoGridVerAlign.Middle;
        worksheet.Cells[row, 8].Style.BackColor = SolidColor.FromArgb(242, 242, 242);
        worksheet.Cells[row, 9].Data = "Результат";
        worksheet.Cells[row, 9].Style.HAlign = ReoGridHorAlign.Center;
        worksheet.Cells[row, 9].Style.VAlign = ReoGridVerAlign.Middle;
        worksheet.Cells[row, 9].Style.BackColor = SolidColor.FromArgb(242, 242, 242);
        row++;

        // Data row for this result: identifier in the merged columns 2 to 3, then date, the three
        // raw optical-density readings, the raw delta value and the interpretation, each centred
        // in its column under the matching heading.
        worksheet.SetRowsHeight(row, 1, 20);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        worksheet.MergeRange(row, 2, 1, 2);
        // The values are assigned as the view model exposes them; their formatting is whatever
        // those properties return.
        worksheet.Cells[row, 2].Data = result.Identifier;
        worksheet.Cells[row, 2].Style.VAlign = ReoGridVerAlign.Middle;
        worksheet.Cells[row, 4].Data = result.Date;
        worksheet.Cells[row, 4].Style.HAlign = ReoGridHorAlign.Center;
        worksheet.Cells[row, 4].Style.VAlign = ReoGridVerAlign.Middle;
        worksheet.Cells[row, 5].Data = result.RawNegativeControlOpticalDensity;
        worksheet.Cells[row, 5].Style.HAlign = ReoGridHorAlign.Center;
        worksheet.Cells[row, 5].Style.VAlign = ReoGridVerAlign.Middle;
        worksheet.Cells[row, 6].Data = result.RawTAntigenOpticalDensity;
        worksheet.Cells[row, 6].Style.HAlign = ReoGridHorAlign.Center;
        worksheet.Cells[row, 6].Style.VAlign = ReoGridVerAlign.Middle;
        worksheet.Cells[row, 7].Data = result.RawPositiveControlOpticalDensity;
        worksheet.Cells[row, 7].Style.HAlign = ReoGridHorAlign.Center;
        worksheet.Cells[row, 7].Style.VAlign = ReoGridVerAlign.Middle;
        worksheet.Cells[row, 8].Data = result.RawDeltaGamma;
        worksheet.Cells[row, 8].Style.HAlign = ReoGridHorAlign.Center;
        worksheet.Cells[row, 8].Style.VAlign = ReoGridVerAlign.Middle;
        worksheet.Cells[row, 9].Data = result.Interpretation;
        worksheet.Cells[row, 9].Style.HAlign = ReoGridHorAlign.Center;
        worksheet.Cells[row, 9].Style.VAlign = ReoGridVerAlign.Middle;
        row++;

        worksheet.SetRowsHeight(row, 1, 10);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        row++;

        // Reference-value note, identical to the blank form's.
        worksheet.SetRowsHeight(row, 1, 105);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        worksheet.MergeRange(row, 2, 1, 8);
        worksheet.Cells[row, 2].Data = new RichText
        {
            DefaultFontName = "Times New Roman",
            DefaultFontSize = 11,
            DefaultParagraphSpacing = 1.1,
            DefaultLineHeight = 1.1,
            VerticalAlignment = ReoGridVerAlign.Top,
            TextWrap = TextWrapMode.WordBreak
        }
            .Regular("*) Референтные значения:")
            .NewLine().Regular("ответ менее 8 пг/мл интерферона-гамма (ИНФ-γ) - результат отрицательный, инфекция ")
            .Italic("M. tuberculosis")
            .Regular(" маловероятна;")
            .NewLine().Regular(
                "от 8 до 9 пг/мл - результат промежуточный, рекомендуется повторить анализ через 1 мес.;")
            .NewLine().Regular("9 и более пг/мл - результат положительный, инфекция ")
            .Italic("M. tuberculosis")
            .Regular(" вероятна.");
        worksheet.Cells[row, 2].Style.VAlign = ReoGridVerAlign.Top;
        worksheet.Cells[row, 2].Style.TextWrap = TextWrapMode.WordBreak;
        row++;

        worksheet.SetRowsHeight(row, 1, 20);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        row++;

        worksheet.SetRowsHeight(row, 1, 20);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        worksheet.Cells[row, 2].Data = "Врач КДЛ";
        worksheet.Cells[row, 9].Data = information.OperatorName;
        row++;

        worksheet.SetRowsHeight(row, 1, 20);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        row++;

        worksheet.SetRowsHeight(row, 1, 20);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        worksheet.Cells[row, 2].Data = "м.п.";
        worksheet.Cells[row, 2].Style.Italic = true;
        row++;

        worksheet.SetRowsHeight(row, 1, 10);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        row++;

        // Inserts a page break at the row just after this block so each result prints on its own
        // page; the second argument is passed through to ReoGrid unchanged.
        worksheet.InsertRowPageBreak(row, true);
    }

    /// <summary>
    /// Writes a single form whose table holds every result, one row each, so its height grows with
    /// the count. With n results rows 0 to 13 match the other layouts, data fills rows 14 to 13 +
    /// n, and the footer rows shift down by n - 1. Example: n = 3 gives 24 rows, the frame on rows
    /// 1 to 22, the table on rows 13 to 16 and the signature line on row 20.
    /// </summary>
    private void DoAddReportByList(ICollection<ResultViewModel> results)
    {
        var worksheet = AssociatedObject.CurrentWorksheet;
        var information = SessionAccessor.Instance.Information;

        // 21 fixed rows plus one per result; with n = 1 this is the same 22 rows as the other
        // layouts.
        worksheet.SetRows(21 + results.Count);

        var row = 0;
        // Frame height 19 + n covers rows 1 to 19 + n, the last row before the bottom margin.
        worksheet.SetRangeBorders(new RangePosition(row + 1, 1, 19 + results.Count, 9), BorderPositions.Outside,
            new RangeBorderStyle { Color = SolidColor.Black, Style = BorderLineStyle.Solid });
        // Table grid: header row plus n data rows starting at row 13.
        worksheet.SetRangeBorders(new RangePosition(row + 13, 2, 1 + results.Count, 8), BorderPositions.All,
            new RangeBorderStyle { Color = SolidColor.Black, Style = BorderLineStyle.Solid });
        // The signature row sits at 17 + n, after n data rows, a spacer, the note and another
        // spacer.
        worksheet.SetRangeBorders(new RangePosition(row + 17 + results.Count, 4, 1, 4), BorderPositions.Bottom,
            new RangeBorderStyle { Color = SolidColor.Black, Style = BorderLineStyle.Solid });

        worksheet.SetRowsHeight(row++, 1, 4);
        worksheet.RowHeaders[row - 1].IsAutoHeight = false;

        worksheet.SetRowsHeight(row++, 1, 20);
        worksheet.RowHeaders[row - 1].IsAutoHeight = false;

        worksheet.SetRowsHeight(row, 1, 21);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        worksheet.MergeRange(row, 2, 1, 8);
        worksheet.Cells[row, 2].Data = information.Organization;
        worksheet.Cells[row, 2].Style.HAlign = ReoGridHorAlign.Center;
        worksheet.Cells[row, 2].Style.FontSize = 12;
        worksheet.Cells[row, 2].Style.Underline = true;
        row++;

        worksheet.SetRowsHeight(row, 1, 20);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        worksheet.MergeRange(row, 2, 1, 8);
        worksheet.Cells[row, 2].Data = "название организации (лаборатории)";
        worksheet.Cells[row, 2].Style.HAlign = ReoGridHorAlign.Center;
        worksheet.Cells[row, 2].Style.VAlign = ReoGridVerAlign.Top;
        worksheet.Cells[row, 2].Style.FontSize = 9;
        worksheet.Cells[row, 2].Style.Italic = true;
        row++;

        worksheet.SetRowsHeight(row, 1, 43);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        worksheet.MergeRange(row, 2, 1, 8);
        worksheet.Cells[row, 2].Data = "ЗАКЛЮЧЕНИЕ О ПРОВЕДЕННОМ ИССЛЕДОВАНИИ";
        worksheet.Cells[row, 2].Style.HAlign = ReoGridHorAlign.Center;
        worksheet.Cells[row, 2].Style.VAlign = ReoGridVerAlign.Middle;
        worksheet.Cells[row, 2].Style.FontSize = 14;
        worksheet.Cells[row, 2].Style.Bold = true;
        row++;

        worksheet.SetRowsHeight(row, 1, 107);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        worksheet.Cells[row, 2].Data = "Тест:";
        worksheet.Cells[row, 2].Style.VAlign = ReoGridVerAlign.Top;
        worksheet.Cells[row, 2].Style.Bold = true;
        worksheet.MergeRange(row, 3, 1, 7);
        worksheet.Cells[row, 3].Data = information.Test;
        worksheet.Cells[row, 3].Style.VAlign = ReoGridVerAlign.Top;
        worksheet.Cells[row, 3].Style.TextWrap = TextWrapMode.WordBreak;
        row++;

        worksheet.SetRowsHeight(row, 1, 6);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        row++;

        worksheet.SetRowsHeight(row, 1, 20);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        worksheet.Cells[row, 2].Data = "Серия:";
        worksheet.Cells[row, 2].Style.Bold = true;
        worksheet.Cells[row, 4].Data = information.Batch;
        row++;

        worksheet.SetRowsHeight(row, 1, 6);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        row++;

        worksheet.SetRowsHeight(row, 1, 20);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        worksheet.Cells[row, 2].Data = "Дата исследования:";
        worksheet.Cells[row, 2].Style.Bold = true;
        worksheet.Cells[row, 4].Data = information.Date;
        row++;

        worksheet.SetRowsHeight(row, 1, 6);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        row++;

        worksheet.SetRowsHeight(row, 1, 20);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        worksheet.Cells[row, 2].Data = "Результаты исследования:";
        worksheet.Cells[row, 2].Style.Bold = true;
        row++;

        worksheet.SetRowsHeight(row, 1, 6);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        row++;

        worksheet.SetRowsHeight(row, 1, 80);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        worksheet.MergeRange(row, 2, 1, 2);
        worksheet.Cells[row, 2].Data = "Пациент";
        worksheet.Cells[row, 2].Style.HAlign = ReoGridHorAlign.Center;
        worksheet.Cells[row, 2].Style.VAlign = ReoGridVerAlign.Middle;
        worksheet.Cells[row, 2].Style.BackColor = SolidColor.FromArgb(242, 242, 242);
        worksheet.Cells[row, 4].Data = "Дата\nсдачи крови";
        worksheet.Cells[row, 4].Style.TextWrap = TextWrapMode.WordBreak;
        worksheet.Cells[row, 4].Style.HAlign = ReoGridHorAlign.Center;
        worksheet.Cells[row, 4].Style.VAlign = ReoGridVerAlign.Middle;
        worksheet.Cells[row, 4].Style.BackColor = SolidColor.FromArgb(242, 242, 242);
        worksheet.Cells[row, 5].Data = "ОП ОКО";
        worksheet.Cells[row, 5].Style.HAlign = ReoGridHorAlign.Center;
        worksheet.Cells[row, 5].Style.VAlign = ReoGridVerAlign.Middle;
        worksheet.Cells[row, 5].Style.BackColor = SolidColor.FromArgb(242, 242, 242);
        worksheet.Cells[row, 6].Data = "ОП Т-\nАнтиген";
        worksheet.Cells[row, 6].Style.TextWrap = TextWrapMode.WordBreak;
        worksheet.Cells[row, 6].Style.HAlign = ReoGridHorAlign.Center;
        worksheet.Cells[row, 6].Style.VAlign = ReoGridVerAlign.Middle;
        worksheet.Cells[row, 6].Style.BackColor = SolidColor.FromArgb(242, 242, 242);
        worksheet.Cells[row, 7].Data = "ОП ПКО";
        worksheet.Cells[row, 7].Style.HAlign = ReoGridHorAlign.Center;
        worksheet.Cells[row, 7].Style.VAlign = ReoGridVerAlign.Middle;
        worksheet.Cells[row, 7].Style.BackColor = SolidColor.FromArgb(242, 242, 242);
        worksheet.Cells[row, 8].Data = "ΔИНФ-γ\n(Т-антиген -\nОКО), пг/мл*";
        worksheet.Cells[row, 8].Style.TextWrap = TextWrapMode.WordBreak;
        worksheet.Cells[row, 8].Style.HAlign = ReoGridHorAlign.Center;
        worksheet.Cells[row, 8].Style.VAlign = ReoGridVerAlign.Middle;
        worksheet.Cells[row, 8].Style.BackColor = SolidColor.FromArgb(242, 242, 242);
        worksheet.Cells[row, 9].Data = "Результат";
        worksheet.Cells[row, 9].Style.HAlign = ReoGridHorAlign.Center;
        worksheet.Cells[row, 9].Style.VAlign = ReoGridVerAlign.Middle;
        worksheet.Cells[row, 9].Style.BackColor = SolidColor.FromArgb(242, 242, 242);
        row++;

        // One 20-high row per result, filled the same way as the data row in DoAddReportByName, in
        // the order the collection enumerates.
        foreach (var result in results)
        {
            worksheet.SetRowsHeight(row, 1, 20);
            worksheet.RowHeaders[row].IsAutoHeight = false;
            worksheet.MergeRange(row, 2, 1, 2);
            worksheet.Cells[row, 2].Data = result.Identifier;
            worksheet.Cells[row, 2].Style.VAlign = ReoGridVerAlign.Middle;
            worksheet.Cells[row, 4].Data = result.Date;
            worksheet.Cells[row, 4].Style.HAlign = ReoGridHorAlign.Center;
            worksheet.Cells[row, 4].Style.VAlign = ReoGridVerAlign.Middle;
            worksheet.Cells[row, 5].Data = result.RawNegativeControlOpticalDensity;
            worksheet.Cells[row, 5].Style.HAlign = ReoGridHorAlign.Center;
            worksheet.Cells[row, 5].Style.VAlign = ReoGridVerAlign.Middle;
            worksheet.Cells[row, 6].Data = result.RawTAntigenOpticalDensity;
            worksheet.Cells[row, 6].Style.HAlign = ReoGridHorAlign.Center;
            worksheet.Cells[row, 6].Style.VAlign = ReoGridVerAlign.Middle;
            worksheet.Cells[row, 7].Data = result.RawPositiveControlOpticalDensity;
            worksheet.Cells[row, 7].Style.HAlign = ReoGridHorAlign.Center;
            worksheet.Cells[row, 7].Style.VAlign = ReoGridVerAlign.Middle;
            worksheet.Cells[row, 8].Data = result.RawDeltaGamma;
            worksheet.Cells[row, 8].Style.HAlign = ReoGridHorAlign.Center;
            worksheet.Cells[row, 8].Style.VAlign = ReoGridVerAlign.Middle;
            worksheet.Cells[row, 9].Data = result.Interpretation;
            worksheet.Cells[row, 9].Style.HAlign = ReoGridHorAlign.Center;
            worksheet.Cells[row, 9].Style.VAlign = ReoGridVerAlign.Middle;
            row++;
        }

        // From here the footer matches the other layouts, just n - 1 rows lower; row ends at 21 +
        // n, equal to the row count set at the start.
        worksheet.SetRowsHeight(row, 1, 10);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        row++;

        worksheet.SetRowsHeight(row, 1, 105);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        worksheet.MergeRange(row, 2, 1, 8);
        worksheet.Cells[row, 2].Data = new RichText
        {
            DefaultFontName = "Times New Roman",
            DefaultFontSize = 11,
            DefaultParagraphSpacing = 1.1,
            DefaultLineHeight = 1.1,
            VerticalAlignment = ReoGridVerAlign.Top,
            TextWrap = TextWrapMode.WordBreak
        }
            .Regular("*) Референтные значения:")
            .NewLine().Regular("ответ менее 8 пг/мл интерферона-гамма (ИНФ-γ) - результат отрицательный, инфекция ")
            .Italic("M. tuberculosis")
            .Regular(" маловероятна;")
            .NewLine().Regular(
                "от 8 до 9 пг/мл - результат промежуточный, рекомендуется повторить анализ через 1 мес.;")
            .NewLine().Regular("9 и более пг/мл - результат положительный, инфекция ")
            .Italic("M. tuberculosis")
            .Regular(" вероятна.");
        worksheet.Cells[row, 2].Style.VAlign = ReoGridVerAlign.Top;
        worksheet.Cells[row, 2].Style.TextWrap = TextWrapMode.WordBreak;
        row++;

        worksheet.SetRowsHeight(row, 1, 20);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        row++;

        // Signature label and operator name; this row must stay at 17 + n to line up with the
        // bottom border drawn at the start of the method.
        worksheet.SetRowsHeight(row, 1, 20);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        worksheet.Cells[row, 2].Data = "Врач КДЛ";
        worksheet.Cells[row, 9].Data = information.OperatorName;
        row++;

        worksheet.SetRowsHeight(row, 1, 20);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        row++;

        worksheet.SetRowsHeight(row, 1, 20);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        worksheet.Cells[row, 2].Data = "м.п.";
        worksheet.Cells[row, 2].Style.Italic = true;
        row++;

        // Bottom margin outside the frame. No page break is inserted, since this layout is a
        // single form.
        worksheet.SetRowsHeight(row, 1, 10);
        worksheet.RowHeaders[row].IsAutoHeight = false;
        row++;
    }
}
