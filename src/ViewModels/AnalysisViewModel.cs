/*
 * Backs the analysis page: it holds calibrators, benchmarks and results, exposes them through
 * sorted collection views, and builds a plot with two linear axes titled for logarithmic values.
 * The measure unit decides whether the two report commands may run. Both report commands copy only
 * the checked results into the session's shared report and switch the selected page to it. The LIS
 * command writes every result, checked or not, to a CSV file, while SaveToExcel only signals the
 * subscribers of a subject.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text;
using System.Windows.Data;
using Igra.Accessors;
using Igra.ClassMaps;
using Igra.Services;
using Microsoft.Win32;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CsvHelper;
using CsvHelper.Configuration;
using OxyPlot;
using OxyPlot.Axes;

namespace Igra.ViewModels;

public partial class AnalysisViewModel : ObservableObject
{
    [ObservableProperty] private bool _isEnabled;


    /// <summary>
    /// Changing the unit re-raises CanPrintReport and re-queries both report commands, so their
    /// buttons enable or disable at once.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(CanPrintReport))]
    [NotifyCanExecuteChangedFor(nameof(PrintReportByNameCommand)), NotifyCanExecuteChangedFor(nameof(PrintReportByListCommand))]
    private MeasureUnit _measureUnit;

    [ObservableProperty]
    private ObservableCollection<CalibratorViewModel> _calibrators = new();

    [ObservableProperty]
    private ObservableCollection<BenchmarkViewModel> _benchmarks = new()
    {
        new()
        {
            // {0} is left in the template for BenchmarkViewModel.Name to fill with the unit;
            // "0.0###" renders 0.8 as "0.8" and 0.15 as "0.15" in the current culture.
            NameTemplate = "ОП K200 (200 {0})",
            RawReferenceValue = $"≥ {0.8:0.0###} о.е.",
            ReferenceValue = 0.8
        },
        new()
        {
            NameTemplate = "ОП K0 (0 {0})",
            RawReferenceValue = $"≤ {0.15:0.0###} о.е.",
            ReferenceValue = 0.15
        },
    };

    [ObservableProperty] private ObservableCollection<ResultViewModel> _results = new();

    /// <summary>
    /// The command only pushes a signal here; whoever subscribes does the export.
    /// </summary>
    [ObservableProperty] private Subject<Unit> _saveToExcelSubject = new();


    private readonly CollectionViewSource _calibratorsViewSource;
    private readonly CollectionViewSource _benchmarksViewSource;

    public AnalysisViewModel()
    {
        // Live sorting re-sorts the view whenever a calibrator's Gamma changes, not just when
        // items are added or removed.
        _calibratorsViewSource = new CollectionViewSource
        {
            Source = _calibrators,
            IsLiveSortingRequested = true,
            LiveSortingProperties = {nameof(CalibratorViewModel.Gamma)},
        };
        _calibratorsViewSource.SortDescriptions.Add(
            new SortDescription(nameof(CalibratorViewModel.Gamma), ListSortDirection.Descending)
        );
        CalibratorsView = _calibratorsViewSource.View;

        _benchmarksViewSource = new CollectionViewSource
        {
            Source = _benchmarks,
        };
        BenchmarksView = _benchmarksViewSource.View;

        Plot = new PlotModel
        {
            Padding = new OxyThickness(0),
            Background = OxyColors.White,
            TitlePadding = 0,
            PlotAreaBorderThickness = new OxyThickness(0),
        };

        // Both axes sit at the zero crossing, so negative logarithms extend to the left of the
        // vertical axis.
        Plot.Axes
            .Add(
                new LinearAxis
                {
                    Position = AxisPosition.Bottom,
                    PositionTier = 0,
                    AxislineStyle = LineStyle.Solid,
                    PositionAtZeroCrossing = true,

                    MajorGridlineStyle = LineStyle.Dot,
                    MajorGridlineColor = OxyColors.Gray,

                    Title = "Логарифм ОП",
                    Unit = "Ln(o.e.)",

                    TitleFormatString = "{0}, {1}",
                }
            );

        Plot.Axes
            .Add(
                new LinearAxis
                {
                    Position = AxisPosition.Left,
                    PositionTier = 0,
                    AxislineStyle = LineStyle.Solid,
                    PositionAtZeroCrossing = true,

                    AbsoluteMinimum = 0,
                    AbsoluteMaximum = 10,

                    MajorGridlineStyle = LineStyle.Dot,
                    MajorGridlineColor = OxyColors.Gray,

                    Title = "Логарифм ИНФ-γ",
                    Unit = "Ln(пг/мл)",

                    TitleFormatString = "{0}, {1}",
                }
            );
    }

    public ICollectionView CalibratorsView { get; }
    public ICollectionView BenchmarksView { get; }
    public PlotModel Plot { get; }

    /// <summary>
    /// Reports are allowed only when results are in pg/ml units.
    /// </summary>
    public bool CanPrintReport => MeasureUnit == MeasureUnit.PgPerMl;

    [RelayCommand]
    private void Backward()
    {
        var session = SessionAccessor.Instance;
        // First() throws if the session has no DataViewModel page.
        session.SelectedPage = session.Pages.OfType<DataViewModel>().First();
    }

    [RelayCommand]
    private void SaveToExcel()
    {
        SaveToExcelSubject.OnNext(Unit.Default);
    }

    [RelayCommand(CanExecute = nameof(CanPrintReport))]
    private void PrintReportByName()
    {
        var session = SessionAccessor.Instance;
        var report = session.Report;
        report.IsEnabled = true;
        report.ByName = true;
        report.ByList = false;
        // Clearing first keeps results from an earlier report out of this one.
        report.Results.Clear();
        foreach (var result in Results.Where(x => x.IsChecked))
        {
            report.Results.Add(result);
        }

        // The page switch comes last, so the report already holds its mode and results when it is
        // shown.
        session.SelectedPage = report;
    }

    [RelayCommand(CanExecute = nameof(CanPrintReport))]
    private void PrintReportByList()
    {
        var session = SessionAccessor.Instance;
        var report = session.Report;
        report.IsEnabled = true;
        report.ByName = false;
        report.ByList = true;
        report.Results.Clear();
        foreach (var result in Results.Where(x => x.IsChecked))
        {
            report.Results.Add(result);
        }

        session.SelectedPage = report;
    }

    [RelayCommand]
    private void SendToLis()
    {
        // A seconds-resolution local timestamp, so two exports within the same second get the same
        // name.
        var name = $"{DateTime.Now:yyyyMMddTHHmmss}.csv";
        var directory = Settings.Default.LisDirectory;
        string path;
        // Without a configured LIS directory, the user picks the path; cancelling the dialog
        // returns before any file is written.
        if (string.IsNullOrEmpty(directory))
        {
            var dialog = new SaveFileDialog
            {
                RestoreDirectory = true,
                Filter = "*.*|*.*",
                FileName = name,
            };
            if (dialog.ShowDialog() != true) return;

            path = dialog.FileName;
        }
        else
        {
            path = Path.Combine(directory, name);
        }

        var configuration = new CsvConfiguration(CultureInfo.InvariantCulture);
        configuration.Encoding = Encoding.UTF8;
        // append is false, so an existing file at the path is overwritten.
        using var writer = new StreamWriter(path, false);
        // leaveOpen false lets disposing the CSV writer also close the stream writer.
        using var csv = new CsvWriter(writer, configuration, false);

        // The class map decides which result columns are written and their headers.
        csv.Context.RegisterClassMap<ResultClassMap>();
        csv.WriteRecords(Results);

        var ioService = App.GetService<IoService>();
        // Reached only if writing succeeded; an exception while writing skips this message.
        ioService.ShowSuccess($"Файл {path} сохранен");
    }
}
