using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Igra.Accessors;
using Igra.Services;
using Igra.WPF.UserControls;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using unvell.ReoGrid;

namespace Igra.ViewModels;

/// <summary>
/// The samples and the plate: its layout, the optical densities read off it and the calibrators.
/// </summary>
public partial class DataViewModel : ObservableObject
{
    /// <summary>
    /// False gives the full plate (28 samples), true the half plate (12 samples).
    /// </summary>
    [ObservableProperty] private bool _isHalfTemplate;

    [ObservableProperty] private TabletCellTemplate[][] _cellTemplates;

    [ObservableProperty] private MeasureUnit _measureUnit;

    public DataViewModel()
    {
        ApplyLayout();
    }

    public ObservableCollection<SampleViewModel> Samples { get; } = new();

    /// <summary>
    /// The text of each plate cell by (row, column). The tablet behavior changes it in place.
    /// </summary>
    public Dictionary<(int, int), string> Values { get; } = new();

    public List<CalibratorViewModel> Calibrators { get; private set; } = new[] { 200, 50, 12.5, 3.125, 0 }
        .Select(x => new CalibratorViewModel { Gamma = x })
        .ToList();

    partial void OnIsHalfTemplateChanged(bool value) => ApplyLayout();

    /// <summary>
    /// Gives the concentrations to the calibrator wells: in descending order, one to each calibrator
    /// column from the left, the last one to the rest.
    /// </summary>
    public void SetCalibrators(IEnumerable<CalibratorViewModel> calibrators)
    {
        Calibrators = calibrators.ToList();
        var gammas = Calibrators.Select(x => x.Gamma).OrderDescending().ToArray();
        foreach (var row in CellTemplates)
        {
            var index = 0;
            foreach (var template in row.Where(x => x.Type == TabletCellType.Calibrator))
            {
                template.Gamma = gammas[Math.Min(index++, gammas.Length - 1)];
            }
        }
    }

    /// <summary>
    /// Builds the chosen layout and adds or removes samples at the end to match it.
    /// </summary>
    private void ApplyLayout()
    {
        var templates = (IsHalfTemplate ? DataTemplate.CreateHalfTemplate() : DataTemplate.CreateDefaultTemplate()).TabletCellTemplates;
        var count = templates.SelectMany(x => x).Max(x => x.Number);
        while (Samples.Count < count)
        {
            Samples.Add(new SampleViewModel { Name = (Samples.Count + 1).ToString() });
        }

        while (Samples.Count > count)
        {
            Samples.RemoveAt(Samples.Count - 1);
        }

        CellTemplates = templates;
        SetCalibrators(Calibrators);
    }

    [RelayCommand]
    private void SetupTablet(Cell cell)
    {
        if (CellTemplates[cell.Row][cell.Column].Type != TabletCellType.Calibrator)
            return;

        var dialog = new CalibratorsViewModel { MeasureUnit = MeasureUnit };
        foreach (var calibrator in Calibrators)
        {
            dialog.Calibrators.Add(new CalibratorViewModel { RawGamma = calibrator.RawGamma });
        }

        if (!App.GetService<WindowsService>().ShowDialog(dialog, "Калибраторы"))
            return;

        MeasureUnit = dialog.MeasureUnit;
        SetCalibrators(dialog.Calibrators);
    }

    [RelayCommand]
    private void Backward()
    {
        var session = SessionAccessor.Instance;
        session.SelectedPage = session.Pages.OfType<InformationViewModel>().First();
    }

    /// <summary>
    /// Runs the analysis and shows its page, unless some well holds text that is not a number.
    /// </summary>
    [RelayCommand]
    private void Forward()
    {
        var invalidCells = AnalysisService.FindInvalidCells(CellTemplates, Values);
        if (invalidCells.Count > 0)
        {
            App.GetService<WindowsService>().ShowDialog(new InvalidTabletCellsViewModel(invalidCells), "Ошибка");
            return;
        }

        var session = SessionAccessor.Instance;
        var analysis = session.Analysis;
        analysis.MeasureUnit = MeasureUnit;
        AnalysisService.Analyze(this, analysis.Calibrators, analysis.Benchmarks, analysis.Results, analysis.Plot);
        analysis.IsEnabled = true;
        session.SelectedPage = analysis;
    }
}
