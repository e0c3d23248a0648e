/*
 * Tests AnalysisService end to end under the ru-RU culture. A DataViewModel is filled with well
 * strings written with either decimal separator. Analyze then fills the calibrator, benchmark and
 * result collections and the plot, and returns the fitted line, or null when there is nothing to
 * fit. The last two tests call Interpret and FindInvalidCells directly with fixed inputs. xUnit
 * builds a new instance for each test, so the collections start empty every time.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using Igra.Services;
using Igra.ViewModels;
using OxyPlot;
using Xunit;

namespace Igra.Tests;

public class AnalysisTests
{
    private readonly DataViewModel _data = new();
    private readonly ObservableCollection<CalibratorViewModel> _calibrators = new();
    private readonly ObservableCollection<ResultViewModel> _results = new();
    private readonly PlotModel _plot = new();

    // The same two benchmarks as AnalysisViewModel's, in its order.
    private readonly ObservableCollection<BenchmarkViewModel> _benchmarks = new()
    {
        new() { NameTemplate = "ОП K200 (200 {0})", ReferenceValue = 0.8 },
        new() { NameTemplate = "ОП K0 (0 {0})", ReferenceValue = 0.15 },
    };

    public AnalysisTests()
    {
        // Under ru-RU the comma is the decimal separator, so wells written with a point check that
        // both forms are read.
        CultureInfo.CurrentCulture = new CultureInfo("ru-RU");
    }

    /// <summary>
    /// Rows D and E (3 and 4) hold the calibrators 200, 50, 12.5, 3.125, 0, 0. With γ = 100 · OD
    /// the fit gives ln γ = ln OD + ln 100.
    /// </summary>
    private void SetCalibratorWells(double k200 = 2, double k0 = 0.05)
    {
        // With the defaults, column 0 gets 1.8 in row D and "2,2" in row E. Their mean is 2, which
        // pairs with γ 200, and γ is 100 times OD in every column.
        var ods = new[] { k200, 0.5, 0.125, 0.03125, k0, k0 };
        for (var column = 0; column < 6; column++)
        {
            // The two rows differ, their mean is the calibration point.
            _data.Values[(3, column)] = (ods[column] * 0.9).ToString(CultureInfo.InvariantCulture);
            // The comma form checks that the parser accepts both separators in one plate.
            _data.Values[(4, column)] = (ods[column] * 1.1).ToString(CultureInfo.InvariantCulture).Replace('.', ',');
        }
    }

    private (double Slope, double Intercept)? Analyze() => AnalysisService.Analyze(_data, _calibrators, _benchmarks, _results, _plot);

    [Fact]
    public void AnalyzeGivesCalibrationBenchmarksAndResults()
    {
        SetCalibratorWells();
        // Sample 1 sits in A1:C1, sample 4 in F1:H1 (row 5).
        _data.Values[(0, 0)] = "0.05";
        _data.Values[(0, 1)] = "0,2";
        _data.Values[(0, 2)] = "1.5";
        _data.Values[(5, 0)] = "0.04";
        _data.Values[(5, 1)] = "0.1";
        _data.Values[(5, 2)] = "1";
        _data.Samples[0].Identifier = "Иванов";
        _data.Samples[0].IsChecked = true;

        // Every calibrator satisfies ln γ = 1 · ln OD + ln 100, so the fit must give slope 1 and
        // intercept ln 100, to within 9 digits.
        var fit = Analyze();

        Assert.Equal(1, fit.Value.Slope, 9);
        Assert.Equal(Math.Log(100), fit.Value.Intercept, 9);
        // The two zero-γ columns come back as a single calibrator, so there are five entries, with
        // OD 0.05.
        Assert.Equal(new[] { 200, 50, 12.5, 3.125, 0 }, _calibrators.Select(x => x.Gamma));
        Assert.Equal(new[] { 2, 0.5, 0.125, 0.03125, 0.05 }, _calibrators.Select(x => Math.Round(x.OpticalDensity, 9)));

        // The benchmark values are the mean ODs of the K200 and K0 wells, 2 and 0.05.
        Assert.Equal(2, _benchmarks[0].Value.Value, 9);
        Assert.Equal("Соответствует", _benchmarks[0].Conclusion);
        Assert.Equal(0.05, _benchmarks[1].Value.Value, 9);
        Assert.Equal("Соответствует", _benchmarks[1].Conclusion);
        Assert.Equal("ОП K200 (200 пг/мл)", _benchmarks[0].Name);

        // Samples whose wells are empty give no result.
        Assert.Equal(new[] { "1", "4" }, _results.Select(x => x.Name));
        var first = _results[0];
        Assert.Equal("Иванов", first.Identifier);
        Assert.True(first.IsChecked);
        // The raw strings use a point even though "0,2" was entered with a comma.
        Assert.Equal("0.05", first.RawNegativeControlOpticalDensity);
        // 0.05 · 100 = 5. The T antigen gives 0.2 · 100 = 20, so Δγ = 20 − 5 = 15, which is at
        // least 9 and therefore positive.
        Assert.Equal("5", first.RawNegativeControlGamma);
        Assert.Equal("0.2", first.RawTAntigenOpticalDensity);
        Assert.Equal("20", first.RawTAntigenGamma);
        Assert.Equal("1.5", first.RawPositiveControlOpticalDensity);
        Assert.Equal("15", first.RawDeltaGamma);
        Assert.Equal("положительный", first.Interpretation);
        // Sample 4 gives Δγ = 0.1 · 100 − 0.04 · 100 = 10 − 4 = 6, which is below 8 and therefore
        // negative.
        Assert.Equal("6", _results[1].RawDeltaGamma);
        Assert.Equal("отрицательный", _results[1].Interpretation);

        // The plot shows the four points with γ > 0 and the fitted line.
        Assert.Equal(2, _plot.Series.Count);
    }

    [Fact]
    public void BenchmarksFailOutsideTheirLimits()
    {
        // 0.5 lies below K200's reference of 0.8, and 0.2 lies above K0's reference of 0.15. These
        // are the opposite sides from the passing values 2 and 0.05.
        SetCalibratorWells(k200: 0.5, k0: 0.2);

        Analyze();

        Assert.Equal("Не соответствует", _benchmarks[0].Conclusion);
        Assert.Equal("Не соответствует", _benchmarks[1].Conclusion);
    }

    [Fact]
    public void WithoutCalibratorsThereIsNoFitAndNoGamma()
    {
        _data.Values[(0, 0)] = "0.05";
        _data.Values[(0, 1)] = "0.2";
        _data.Values[(0, 2)] = "1.5";

        var fit = Analyze();

        // No calibrator wells are filled, so no line can be fitted.
        Assert.Null(fit);
        Assert.Null(_benchmarks[0].Value);
        Assert.Equal("Нет данных", _benchmarks[0].Conclusion);
        // The sample is still listed, but with no fit its Δγ and interpretation stay empty.
        Assert.Equal("", _results.Single().RawDeltaGamma);
        Assert.Equal("", _results.Single().Interpretation);
    }

    [Fact]
    public void OtherUnitsAreNotInterpreted()
    {
        SetCalibratorWells();
        _data.MeasureUnit = MeasureUnit.MePerMl;
        _data.Values[(0, 0)] = "0.05";
        _data.Values[(0, 1)] = "0.2";
        _data.Values[(0, 2)] = "1.5";

        // Δγ is still computed, 15 as in the first test. Only pg/ml results are interpreted, and
        // the unit also changes the benchmark names.
        Analyze();

        Assert.Equal("15", _results.Single().RawDeltaGamma);
        Assert.Equal("", _results.Single().Interpretation);
        Assert.Equal("ОП K0 (0 МЕ/мл)", _benchmarks[1].Name);
    }

    [Theory]
    [InlineData(7.999, "отрицательный")]
    [InlineData(8, "промежуточный")]
    [InlineData(8.999, "промежуточный")]
    [InlineData(9, "положительный")]
    public void InterpretationBounds(double deltaGamma, string expected)
    {
        // The bounds 8 and 9 belong to the upper class: 7.999 is negative, 8 and 8.999 are
        // intermediate, and 9 is positive.
        Assert.Equal(expected, AnalysisService.Interpret(deltaGamma));
    }

    [Fact]
    public void InvalidWellsOnTheLayoutAreListed()
    {
        _data.IsHalfTemplate = true;
        _data.Values[(0, 0)] = "0,5";
        _data.Values[(1, 2)] = "abc";
        _data.Values[(3, 5)] = "1..2";
        _data.Values[(4, 4)] = " ";
        // Column 7 is off the half plate.
        _data.Values[(0, 7)] = "xyz";

        // Only "abc" (row 1, column 2, named B3) and "1..2" (row 3, column 5, named D6) are
        // listed. "0,5" parses, the blank well is not reported, and column 7 lies outside the half
        // layout.
        Assert.Equal(new[] { "B3", "D6" }, AnalysisService.FindInvalidCells(_data.CellTemplates, _data.Values));
    }
}
