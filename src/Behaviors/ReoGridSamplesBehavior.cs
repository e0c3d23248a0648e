/*
 * Keeps a four-column ReoGrid sheet and a bound collection of SampleViewModel objects in step, in
 * both directions. When the control loads, it styles the sheet, builds the columns and fills one
 * row per sample. Collection adds and removes then add or delete rows, and cell or range edits
 * write the cell's display text back to the matching sample. A shared flag,
 * _ignoreCellDataChanged, is set while the behavior writes cells itself, so those writes are not
 * copied back into the samples. Copy and cut handlers also rewrite the clipboard so that grid data
 * is stored under one of two format identities.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using Igra.ViewModels;
using unvell.ReoGrid;
using unvell.ReoGrid.Events;
using unvell.ReoGrid.Graphics;

namespace Igra.Behaviors
{
  internal class ReoGridSamplesBehavior : Microsoft.Xaml.Behaviors.Behavior<ReoGridControl>
  {
    // Cut command in ReoGrid does not copy content to clipboard properly so
    // the WPF exception "The data on Clipboard is invalid. Please clear the Clipboard
    // and try again." arises.
    // We need this to copy cut data to the clipboard just to clear it
    private static readonly string _originalPartialGridIdentity = "{CB3BE3D1-2BF9-4fa6-9B35-374F6A0412CE}";

    // Use this disguise to prevent inserting the cut data into the grid by Paste command
    private static readonly string _disguisedPartialGridIdentity = "{B0C54BF3-79FE-4B31-81A6-1CE75C669351}";

    /// <summary>
    /// Registered with a change callback, so assigning a new collection moves the
    /// collection-changed subscription and rebuilds the rows if the grid is already loaded.
    /// </summary>
    public static readonly DependencyProperty SamplesProperty =
        DependencyProperty.Register("Samples", typeof(ObservableCollection<SampleViewModel>), typeof(ReoGridSamplesBehavior),
          new FrameworkPropertyMetadata(OnSamplesChanged));
    /// <summary>
    /// Set while the behavior writes cells itself, so cell-change handlers do not copy that data
    /// back into the samples and collection changes made meanwhile are ignored.
    /// </summary>
    private bool _ignoreCellDataChanged = false;

    public ObservableCollection<SampleViewModel> Samples
    {
      get { return (ObservableCollection<SampleViewModel>)GetValue(SamplesProperty); }
      set { SetValue(SamplesProperty, value); }
    }

    protected override void OnAttached()
    {
      // Setup is deferred until Loaded because the worksheet is styled and sized there; a Samples
      // value set earlier is picked up by ApplySamples in ReoGrid_Loaded.
      AssociatedObject.Loaded += ReoGrid_Loaded;
    }

    private static void OnSamplesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      if (d is not ReoGridSamplesBehavior behavior)
      {
        return;
      }

      if (e.OldValue is ObservableCollection<SampleViewModel> oldCollection)
      {
        // CollectionChangedEventManager is a weak event manager, so a collection that outlives the
        // behavior does not keep it alive.
        CollectionChangedEventManager.RemoveHandler(oldCollection, behavior.Samples_CollectionChanged);
      }

      if (e.NewValue is ObservableCollection<SampleViewModel> newCollection)
      {
        CollectionChangedEventManager.AddHandler(newCollection, behavior.Samples_CollectionChanged);
      }

      // A loaded sheet drops the old collection's rows, leaving one blank row as SetupWorksheet
      // does, and takes the new collection's samples.
      if (behavior.AssociatedObject is { IsLoaded: true } gridControl)
      {
        // Inserting a blank row at the top and then cutting the sheet to one row keeps only that
        // new blank row. ApplySamples then resizes the sheet to the new count, or leaves the blank
        // row if the collection is null or empty.
        gridControl.CurrentWorksheet.InsertRows(0, 1);
        gridControl.CurrentWorksheet.SetRows(1);
        behavior.ApplySamples();
      }
    }

    private void ReoGrid_Loaded(object sender, RoutedEventArgs e)
    {
      // Unsubscribing first makes the setup run once, even if the control is loaded again later.
      AssociatedObject.Loaded -= ReoGrid_Loaded;
      SetupWorksheet();
      SetupColumns();
      ApplySamples();
    }

    private void SetupWorksheet()
    {
      ReoGridControl gridControl = AssociatedObject;
      ControlAppearanceStyle controlAppearanceStyle = ControlAppearanceStyle.CreateDefaultControlStyle();
      // Header and background colours are set to white and header text to black, with a light grey
      // 2-pixel selection border.
      controlAppearanceStyle[ControlAppearanceColors.LeadHeadNormal] = SolidColor.FromArgb(255, 255, 255, 255);
      controlAppearanceStyle[ControlAppearanceColors.LeadHeadHover] = SolidColor.FromArgb(255, 255, 255, 255);
      controlAppearanceStyle[ControlAppearanceColors.LeadHeadSelected] = SolidColor.FromArgb(255, 255, 255, 255);
      controlAppearanceStyle[ControlAppearanceColors.ColHeadSplitter] = SolidColor.FromArgb(255, 255, 255, 255);
      controlAppearanceStyle[ControlAppearanceColors.ColHeadNormalStart] = SolidColor.FromArgb(255, 255, 255, 255);
      controlAppearanceStyle[ControlAppearanceColors.ColHeadNormalEnd] = SolidColor.FromArgb(255, 255, 255, 255);
      controlAppearanceStyle[ControlAppearanceColors.ColHeadHoverStart] = SolidColor.FromArgb(255, 255, 255, 255);
      controlAppearanceStyle[ControlAppearanceColors.ColHeadHoverEnd] = SolidColor.FromArgb(255, 255, 255, 255);
      controlAppearanceStyle[ControlAppearanceColors.ColHeadSelectedStart] = SolidColor.FromArgb(255, 255, 255, 255);
      controlAppearanceStyle[ControlAppearanceColors.ColHeadSelectedEnd] = SolidColor.FromArgb(255, 255, 255, 255);
      controlAppearanceStyle[ControlAppearanceColors.ColHeadFullSelectedStart] = SolidColor.FromArgb(255, 255, 255, 255);
      controlAppearanceStyle[ControlAppearanceColors.ColHeadFullSelectedEnd] = SolidColor.FromArgb(255, 255, 255, 255);
      controlAppearanceStyle[ControlAppearanceColors.ColHeadInvalidStart] = SolidColor.FromArgb(255, 0, 0, 0);
      controlAppearanceStyle[ControlAppearanceColors.ColHeadInvalidEnd] = SolidColor.FromArgb(255, 0, 0, 0);
      controlAppearanceStyle[ControlAppearanceColors.ColHeadText] = SolidColor.FromArgb(255, 0, 0, 0);
      controlAppearanceStyle[ControlAppearanceColors.RowHeadSplitter] = SolidColor.FromArgb(255, 255, 255, 255);
      controlAppearanceStyle[ControlAppearanceColors.RowHeadNormal] = SolidColor.FromArgb(255, 255, 255, 255);
      controlAppearanceStyle[ControlAppearanceColors.RowHeadHover] = SolidColor.FromArgb(255, 255, 255, 255);
      controlAppearanceStyle[ControlAppearanceColors.GridBackground] = SolidColor.FromArgb(255, 255, 255, 255);
      controlAppearanceStyle[ControlAppearanceColors.SelectionBorder] = SolidColor.FromArgb(255, 191, 191, 191);
      controlAppearanceStyle[ControlAppearanceColors.RowHeadSelected] = SolidColor.FromArgb(255, 255, 255, 255);
      controlAppearanceStyle[ControlAppearanceColors.RowHeadFullSelected] = SolidColor.FromArgb(255, 255, 255, 255);
      controlAppearanceStyle[ControlAppearanceColors.RowHeadInvalid] = SolidColor.FromArgb(255, 0, 0, 0);
      controlAppearanceStyle[ControlAppearanceColors.RowHeadText] = SolidColor.FromArgb(255, 0, 0, 0);
      controlAppearanceStyle.SelectionBorderWidth = 2;
      gridControl.ControlStyle = controlAppearanceStyle;

      Worksheet worksheet = gridControl.CurrentWorksheet;
      worksheet.SetSettings((WorksheetSettings)0x100000L, false);
      worksheet.SetSettings((WorksheetSettings)0x2000000L, false);
      worksheet.SetSettings((WorksheetSettings)0x2L, false);
      worksheet.SetSettings((WorksheetSettings)0x80L, false);
      worksheet.SetSettings((WorksheetSettings)0x100L, true);
      worksheet.SetSettings((WorksheetSettings)0x1000L, false);
      worksheet.SetSettings((WorksheetSettings)0x2000L, false);
      worksheet.SelectionStyle = WorksheetSelectionStyle.FocusRect;
      worksheet.IndentSize = 3f;

      // The font, alignment, padding and indent apply to the entire sheet, so rows added later
      // pick them up as well.
      worksheet.SetRangeStyles(RangePosition.EntireRange, new WorksheetRangeStyle
      {
        Flag = PlainStyleFlag.FontName | PlainStyleFlag.FontSize | PlainStyleFlag.HorizontalAlign | PlainStyleFlag.VerticalAlign | PlainStyleFlag.Padding | PlainStyleFlag.Indent,
        Padding = new PaddingValue(4, 4, 3, 3),
        VAlign = ReoGridVerAlign.Middle,
        HAlign = ReoGridHorAlign.Left,
        Indent = 1,
        FontName = "Segoe UI",
        FontSize = 11.0f
      });

      // To prevent the exception "The data on the Clipboard is invalid. Please clear the Clipboard and try again."
      worksheet.AfterCopy += (_, _) => ConcealClipboard();
      // Before a cut, the grid data is moved back to the original identity; after a copy or cut,
      // it is moved to the disguised one.
      worksheet.BeforeCut += (_, _) => RevealClipboard();
      worksheet.AfterCut += (_, _) => ConcealClipboard();

      worksheet.CellDataChanged += Worksheet_CellDataChanged;
      worksheet.RangeDataChanged += Worksheet_RangeDataChanged;

      // The sheet starts with one blank row, with the cursor on row 0, column 1. The Add branch of
      // Samples_CollectionChanged relies on this row being there.
      worksheet.SetRows(1);
      worksheet.SelectionRange = new(0, 1, 1, 1);
    }

    private void SetupColumns()
    {
      Worksheet worksheet = AssociatedObject.CurrentWorksheet;
      // Column 0 has no default body because DoAddSample puts a ToggleButtonCell in it for each
      // row. Columns 1 to 3 use SamplesCell, and columns 1 and 3 draw their captions through
      // AlignedHeaderBody rather than the header text.
      worksheet.SetCols(4);

      worksheet.ColumnHeaders[0].Text = "Номер образца";
      worksheet.SetColumnsWidth(0, 1, 108);

      worksheet.ColumnHeaders[1].Text = string.Empty;
      worksheet.ColumnHeaders[1].Body = new Igra.ReoGrid.AlignedHeaderBody("Идентификатор (ФИО, шифр, др.)");
      worksheet.ColumnHeaders[1].DefaultCellBody = typeof(Igra.ReoGrid.SamplesCell);
      worksheet.SetColumnsWidth(1, 1, 432);

      worksheet.ColumnHeaders[2].Text = "Дата сдачи крови";
      worksheet.ColumnHeaders[2].DefaultCellBody = typeof(Igra.ReoGrid.SamplesCell);
      worksheet.SetColumnsWidth(2, 1, 108);

      worksheet.ColumnHeaders[3].Text = string.Empty;
      worksheet.ColumnHeaders[3].Body = new Igra.ReoGrid.AlignedHeaderBody("Дополнительная информация");
      worksheet.ColumnHeaders[3].DefaultCellBody = typeof(Igra.ReoGrid.SamplesCell);
      worksheet.SetColumnsWidth(3, 1, 432);
    }

    private void ApplySamples()
    {
      ReoGridControl gridControl = AssociatedObject;
      if (gridControl is null)
      {
        return;
      }

      Worksheet worksheet = gridControl.CurrentWorksheet;
      ObservableCollection<SampleViewModel> samples = Samples;
      // A null or empty collection leaves the existing rows as they are, which is the single blank
      // row after setup.
      if (samples is null or { Count: 0 })
      {
        return;
      }

      // Rows are sized to the collection first, so row r can be written for sample r with no
      // appends. Every row is 30 high, the same as rows appended later.
      worksheet.SetRows(samples.Count);
      worksheet.SetRowsHeight(0, worksheet.RowCount, 30);

      try
      {
        // The flag is cleared in finally, so an exception while filling cells still lets later
        // user edits reach the samples.
        _ignoreCellDataChanged = true;

        for (int r = 0; r < samples.Count; r++)
        {
          DoAddSample(worksheet, r, samples[r]);
        }
      }
      finally
      {
        _ignoreCellDataChanged = false;
      }
    }

    /// <summary>
    /// Builds a new clipboard object that holds only two things: the grid data under the disguised
    /// identity and any plain text. Other formats are dropped. If the clipboard content is not a
    /// DataObject, nothing changes.
    /// </summary>
    private static void ConcealClipboard()
    {
      if (Clipboard.GetDataObject() is not DataObject clipboardDataObject)
      {
        return;
      }

      DataObject dataObject = new DataObject();

      // copy the PartialGrid data in the legal format
      object partialGridData = clipboardDataObject.GetData(_originalPartialGridIdentity);
      if (partialGridData is not null)
      {
        dataObject.SetData(_disguisedPartialGridIdentity, partialGridData);
      }

      // copy "normal" text in the clipboard If we officially support copy/paste text to other programs, we should be copying the rich text here
      if (clipboardDataObject.ContainsText())
      {
        dataObject.SetText(clipboardDataObject.GetText());
      }

      Clipboard.SetDataObject(dataObject);
    }

    /// <summary>
    /// The reverse of ConcealClipboard: it puts the grid data back under the original identity and
    /// keeps the plain text.
    /// </summary>
    private static void RevealClipboard()
    {
      if (Clipboard.GetDataObject() is not DataObject clipboardDataObject)
      {
        return;
      }

      DataObject dataObject = new DataObject();

      // copy the PartialGrid data in the legal format
      object partialGridData = clipboardDataObject.GetData(_disguisedPartialGridIdentity);
      if (partialGridData is not null)
      {
        dataObject.SetData(_originalPartialGridIdentity, partialGridData);
      }

      // copy "normal" text in the clipboard If we officially support copy/paste text to other programs, we should be copying the rich text here
      if (clipboardDataObject.ContainsText())
      {
        dataObject.SetText(clipboardDataObject.GetText());
      }

      Clipboard.SetDataObject(dataObject);
    }

    private void DoAddSample(Worksheet worksheet, int row, SampleViewModel sample)
    {
      // Column 0 gets a ToggleButtonCell built from the sample itself. Columns 1 to 3 get copies
      // of its values, which SetSampleProperty later maps back by column index.
      worksheet[row, 0] = new Igra.ReoGrid.ToggleButtonCell(sample);
      worksheet.Cells[row, 1].Data = sample.Identifier;
      worksheet.Cells[row, 2].Data = sample.Date;
      worksheet.Cells[row, 3].Data = sample.AdditionalInformation;
    }

    private void Samples_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      ReoGridControl gridControl = AssociatedObject;

      if (gridControl is null)
      {
        return;
      }

      // Collection changes raised while the behavior is writing cells are ignored.
      if (_ignoreCellDataChanged)
      {
        return;
      }

      Worksheet worksheet = gridControl.CurrentWorksheet;

      switch (e.Action)
      {
        case NotifyCollectionChangedAction.Add:
        {
          if (e.NewItems is null)
          {
            break;
          }

          try
          {
            _ignoreCellDataChanged = true;

            // An empty collection leaves the blank row of SetupWorksheet; it is dropped so the
            // first new sample takes row 0.
            if (worksheet.Rows > Samples.Count - e.NewItems.Count)
            {
              worksheet.DeleteRows(0, 1);
            }

            foreach (SampleViewModel sample in e.NewItems)
            {
              // Each new sample is appended as the last row, so row indexes match collection
              // indexes only when items are added at the end.
              worksheet.AppendRows(1);
              int r = worksheet.Rows - 1;
              worksheet.SetRowsHeight(r, 1, 30);
              DoAddSample(worksheet, r, sample);
            }
          }
          finally
          {
            _ignoreCellDataChanged = false;
          }

          break;
        }

        // Deletes the rows of the removed items, so the rows after them keep matching the collection.
        case NotifyCollectionChangedAction.Remove:
        {
          // Only Add and Remove change the sheet; other collection actions leave the rows as they
          // are.
          worksheet.DeleteRows(e.OldStartingIndex, e.OldItems.Count);
          break;
        }
      }
    }

    private void Worksheet_CellDataChanged(object sender, CellEventArgs e)
    {
      Cell cell = e.Cell;
      if (cell is null)
      {
        return;
      }

      // A null cell is skipped. Any other cell goes to SetSampleProperty, which checks the flag.
      SetSampleProperty(cell);
    }

    private void Worksheet_RangeDataChanged(object sender, RangeEventArgs e)
    {
      Worksheet worksheet = AssociatedObject?.CurrentWorksheet;
      if (worksheet is null)
      {
        return;
      }

      // The bounds are inclusive. For example, a range covering rows 2 to 3 and columns 1 to 2
      // visits four cells.
      for (int r = e.Range.Row; r <= e.Range.EndRow; r++)
      {
        for (int c = e.Range.Col; c <= e.Range.EndCol; c++)
        {
          SetSampleProperty(worksheet.Cells[r, c]);
        }
      }
    }

    private void SetSampleProperty(Cell cell)
    {
      if (_ignoreCellDataChanged)
      {
        return;
      }

      int r = cell.Row;
      int c = cell.Column;
      ObservableCollection<SampleViewModel> samples = Samples;
      // Rows with no matching sample, such as the blank row when the collection is empty, are
      // skipped.
      if (samples is null || samples.Count <= r)
      {
        return;
      }

      SampleViewModel sample = samples[r];
      // The sample gets the cell's DisplayText, the formatted text shown in the cell, not its raw
      // data. Column 0 and any other column are ignored.
      switch (c)
      {
        case 1:
          sample.Identifier = cell.DisplayText;
          break;

        case 2:
          sample.Date = cell.DisplayText;
          break;

        case 3:
          sample.AdditionalInformation = cell.DisplayText;
          break;
      }
    }
  }
}
