/*
 * Turns the plate's cell texts into averaged calibrators, two benchmark checks, a log-log
 * calibration plot and one result row per sample. FindInvalidCells is the check run before
 * Analyze. Analyze reads each well's density once, fits a straight line to ln(γ) against ln(OD),
 * and maps each sample's densities back to concentrations through that line. The output lists and
 * the plot series are cleared and refilled on every call. Without a fit, densities are still
 * reported, but concentrations and their difference stay empty.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Igra.ViewModels;
using OxyPlot;
using OxyPlot.Series;

namespace Igra.Services;

/// <summary>
/// The arithmetic of the analysis. It creates no WPF object, so it runs anywhere.
/// </summary>
public static class AnalysisService
{
    /// <summary>
    /// The positions (A1...) of the wells on the layout that hold text that is not a number.
    /// </summary>
    public static List<string> FindInvalidCells(TabletCellTemplate[][] templates, IReadOnlyDictionary<(int, int), string> values)
    {
        // Only wells the layout uses and that hold non-blank text are checked. Positions sort by
        // row, then column, and row 0 is letter A, so (1, 4) becomes "B5".
        return values.Where(x => Template(templates, x.Key) is { Type: not TabletCellType.None }
                                 && !string.IsNullOrWhiteSpace(x.Value)
                                 && !Utilities.TryParseDouble(x.Value, out _))
                     .Select(x => x.Key)
                     .Order()
                     .Select(x => $"{(char)('A' + x.Item1)}{x.Item2 + 1}")
                     .ToList();
    }

    /// <summary>
    /// Fills the calibration points, the benchmarks (K200 first, K0 second), the plot and one result
    /// per sample whose three wells hold numbers. Fits ln(γ) = a·ln(OD) + b over the points with
    /// γ > 0 and OD > 0; returns (a, b), or null when fewer than two such points differ in OD.
    /// </summary>
    public static (double Slope, double Intercept)? Analyze(DataViewModel data, IList<CalibratorViewModel> calibrators, IList<BenchmarkViewModel> benchmarks, IList<ResultViewModel> results, PlotModel plot)
    {
        var wells = data.CellTemplates
            .SelectMany((row, r) => row.Select((template, c) => (template, od: OpticalDensity(data.Values, r, c))))
            .ToList();

        calibrators.Clear();
        // Calibrator wells with the same concentration become one entry with their densities
        // averaged, so two K200 wells reading 2.0 and 2.2 give K200 at 2.1. Wells without a number
        // are skipped, and entries run from the highest concentration down.
        foreach (var group in wells.Where(x => x.template.Type == TabletCellType.Calibrator && x.od.HasValue)
                                   .GroupBy(x => x.template.Gamma)
                                   .OrderByDescending(x => x.Key))
        {
            calibrators.Add(new CalibratorViewModel { Gamma = group.Key, OpticalDensity = group.Average(x => x.od.Value) });
        }

        // A logarithm needs a positive value, so the K0 calibrator and any density of zero or
        // below never enter the fit.
        var points = calibrators.Where(x => x.Gamma > 0 && x.OpticalDensity > 0)
                                .Select(x => new DataPoint(Math.Log(x.OpticalDensity), Math.Log(x.Gamma)))
                                .ToList();
        var fit = Fit(points);

        SetBenchmark(benchmarks[0], calibrators, 200, data.MeasureUnit, (od, reference) => od >= reference);
        SetBenchmark(benchmarks[1], calibrators, 0, data.MeasureUnit, (od, reference) => od <= reference);

        // Old series are dropped so that a rerun does not stack plots. The fitted line spans only
        // the ln(OD) range of the points, which has at least two points whenever a fit exists.
        plot.Series.Clear();
        var scatter = new ScatterSeries { MarkerType = MarkerType.Circle };
        scatter.Points.AddRange(points.Select(x => new ScatterPoint(x.X, x.Y)));
        plot.Series.Add(scatter);
        if (fit is { } line)
        {
            var minimum = points.Min(x => x.X);
            var maximum = points.Max(x => x.X);
            plot.Series.Add(new LineSeries
            {
                Points = { new DataPoint(minimum, line.Slope * minimum + line.Intercept), new DataPoint(maximum, line.Slope * maximum + line.Intercept) },
            });
        }

        plot.InvalidatePlot(true);

        results.Clear();
        for (var i = 0; i < data.Samples.Count; i++)
        {
            var sample = data.Samples[i];
            // Sample i owns the wells numbered i + 1. When a well type is missing, FirstOrDefault
            // returns a default pair whose density is null.
            var sampleWells = wells.Where(x => x.template.Number == i + 1).ToList();
            double? Well(TabletCellType type) => sampleWells.FirstOrDefault(x => x.template.Type == type).od;

            // A sample with no numeric density in any one of its three wells gets no row, so
            // Results can be shorter than Samples.
            if (Well(TabletCellType.NegativeControl) is not { } negativeControl
                || Well(TabletCellType.TAntigen) is not { } tAntigen
                || Well(TabletCellType.PositiveControl) is not { } positiveControl)
                continue;

            var negativeControlGamma = Gamma(fit, negativeControl);
            var tAntigenGamma = Gamma(fit, tAntigen);
            // With no fit, both concentrations are null and so is their difference, which then
            // formats and interprets as empty text.
            var deltaGamma = tAntigenGamma - negativeControlGamma;
            results.Add(new ResultViewModel
            {
                Name = sample.Name,
                Identifier = sample.Identifier,
                Date = sample.Date,
                AdditionalInformation = sample.AdditionalInformation,
                IsChecked = sample.IsChecked,
                RawNegativeControlOpticalDensity = Format(negativeControl),
                RawNegativeControlGamma = Format(negativeControlGamma),
                RawTAntigenOpticalDensity = Format(tAntigen),
                RawTAntigenGamma = Format(tAntigenGamma),
                RawPositiveControlOpticalDensity = Format(positiveControl),
                RawDeltaGamma = Format(deltaGamma),
                Interpretation = data.MeasureUnit == MeasureUnit.PgPerMl ? Interpret(deltaGamma) : string.Empty,
            });
        }

        return fit;
    }

    /// <summary>
    /// The reference values of the report, in пг/мл: below 8 negative, from 8 to 9 intermediate,
    /// 9 and more positive.
    /// </summary>
    public static string Interpret(double? deltaGamma) => deltaGamma switch
    {
        null => string.Empty,
        < 8 => "отрицательный",
        < 9 => "промежуточный",
        _ => "положительный",
    };

    private static TabletCellTemplate Template(TabletCellTemplate[][] templates, (int Row, int Column) position)
    {
        return position.Row < templates.Length && position.Column < templates[position.Row].Length
            ? templates[position.Row][position.Column]
            : null;
    }

    private static double? OpticalDensity(IReadOnlyDictionary<(int, int), string> values, int row, int column)
    {
        return values.TryGetValue((row, column), out var text) && Utilities.TryParseDouble(text, out var od) ? od : null;
    }

    /// <summary>
    /// Ordinary least squares: slope = Σ(x−x̄)(y−ȳ) / Σ(x−x̄)². For points (0, 0) and (1, 2): x̄ =
    /// 0.5, ȳ = 1 and sxx = 0.5. The sum of products is 1, so the slope is 2 and the intercept is 1
    /// − 2·0.5 = 0.
    /// </summary>
    private static (double Slope, double Intercept)? Fit(IReadOnlyList<DataPoint> points)
    {
        if (points.Count < 2)
            return null;

        var meanX = points.Average(x => x.X);
        var meanY = points.Average(x => x.Y);
        var sxx = points.Sum(x => (x.X - meanX) * (x.X - meanX));
        // If every point has the same ln(OD), the line would be vertical and has no slope.
        if (sxx == 0)
            return null;

        var slope = points.Sum(x => (x.X - meanX) * (x.Y - meanY)) / sxx;
        return (slope, meanY - slope * meanX);
    }

    private static double? Gamma((double Slope, double Intercept)? fit, double opticalDensity)
    {
        // Inverts the fit as γ = e^b·OD^a: with slope 2 and intercept 0, an OD of 0.5 gives 0.25.
        // A density of zero or below has no logarithm and gives null.
        return fit is { } line && opticalDensity > 0 ? Math.Exp(line.Slope * Math.Log(opticalDensity) + line.Intercept) : null;
    }

    /// <summary>
    /// The reference value comes from the benchmark itself. A calibrator missing at exactly that
    /// concentration gives the no-data conclusion; otherwise the passed rule compares the averaged
    /// density with the reference.
    /// </summary>
    private static void SetBenchmark(BenchmarkViewModel benchmark, IEnumerable<CalibratorViewModel> calibrators, double gamma, MeasureUnit measureUnit, Func<double, double, bool> passes)
    {
        benchmark.MeasureUnit = measureUnit;
        benchmark.Value = calibrators.FirstOrDefault(x => x.Gamma == gamma)?.OpticalDensity;
        benchmark.Conclusion = benchmark.Value is not { } value
            ? "Нет данных"
            : passes(value, benchmark.ReferenceValue) ? "Соответствует" : "Не соответствует";
    }

    /// <summary>
    /// Writes up to four decimals with a point in any culture, so 2.123456 becomes "2.1235". Null
    /// becomes empty text.
    /// </summary>
    private static string Format(double? value) => value?.ToString("0.####", CultureInfo.InvariantCulture) ?? string.Empty;
}
