/*
 * Tests how SessionViewModel joins the information, data, analysis and report pages. The tests
 * cover the forward and backward commands, the report commands, which depend on the measurement
 * unit and copy only checked results, and the CSV written for the LIS through ResultClassMap. Each
 * test gets a fresh session from the constructor, which also publishes that session through the
 * static SessionAccessor.Instance.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using Igra.Accessors;
using Igra.ClassMaps;
using Igra.ViewModels;
using CsvHelper;
using CsvHelper.Configuration;
using Xunit;

namespace Igra.Tests;

/// <summary>
/// A study joined as the program joins it. AnalysisViewModel's constructor creates WPF objects,
/// so its instance is made without it and given the results it needs.
/// </summary>
public class SessionTests
{
    /// <summary>
    /// GetUninitializedObject runs no constructor and no field initializer, so only the members the
    /// tests set or reach through the session are usable.
    /// </summary>
    private readonly AnalysisViewModel _analysis = (AnalysisViewModel)RuntimeHelpers.GetUninitializedObject(typeof(AnalysisViewModel));
    private readonly SessionViewModel _session;

    public SessionTests()
    {
        // Only the first result is checked, so it is the only one the report should take.
        _analysis.Results = new ObservableCollection<ResultViewModel>
        {
            new() { Name = "1", Identifier = "Иванов", RawDeltaGamma = "15.5", Interpretation = "положительный", IsChecked = true },
            new() { Name = "2", Identifier = "Петров" },
        };
        _session = new SessionViewModel(new InformationViewModel(), new DataViewModel(), _analysis, new ReportViewModel());
        // This is a static slot, so it is set again for every test, as xUnit builds a new class
        // instance per test.
        SessionAccessor.Instance = _session;
    }

    [Fact]
    public void PagesNavigateForwardAndBackward()
    {
        Assert.Same(_session.Information, _session.SelectedPage);

        _session.Information.ForwardCommand.Execute(null);
        Assert.Same(_session.Data, _session.SelectedPage);

        _session.Data.BackwardCommand.Execute(null);
        Assert.Same(_session.Information, _session.SelectedPage);

        // The report steps back to the analysis page, and the analysis page steps back to the data
        // page.
        _session.Report.BackwardCommand.Execute(null);
        Assert.Same(_analysis, _session.SelectedPage);

        _analysis.BackwardCommand.Execute(null);
        Assert.Same(_session.Data, _session.SelectedPage);
    }

    [Fact]
    public void ReportTakesTheCheckedResults()
    {
        // The entry added beforehand must be replaced, not kept alongside the new results.
        _session.Report.Results.Add(new ResultViewModel());

        _analysis.PrintReportByNameCommand.Execute(null);

        var report = _session.Report;
        Assert.Same(report, _session.SelectedPage);
        Assert.True(report.IsEnabled);
        Assert.True(report.ByName);
        Assert.False(report.ByList);
        Assert.Equal(new[] { "Иванов" }, report.Results.Select(x => x.Identifier));

        _analysis.PrintReportByListCommand.Execute(null);

        Assert.True(report.ByList);
        Assert.False(report.ByName);
        // Switching to the list mode replaces the results again instead of appending them, so one
        // result remains.
        Assert.Single(report.Results);
    }

    [Fact]
    public void ReportIsOnlyInPicogramsPerMillilitre()
    {
        Assert.True(_analysis.PrintReportByNameCommand.CanExecute(null));
        var changed = 0;
        _analysis.PrintReportByListCommand.CanExecuteChanged += (_, _) => changed++;

        _analysis.MeasureUnit = MeasureUnit.MePerMl;

        // The buttons ask again when the unit changes.
        Assert.Equal(1, changed);

        Assert.False(_analysis.PrintReportByNameCommand.CanExecute(null));
        Assert.False(_analysis.PrintReportByListCommand.CanExecute(null));
    }

    [Fact]
    public void LisFileHasTheResultsWithTheSessionUnit()
    {
        _analysis.MeasureUnit = MeasureUnit.MePerMl;

        // As AnalysisViewModel.SendToLis writes it.
        using var writer = new StringWriter();
        // The third argument leaves the StringWriter open. Disposing the CsvWriter flushes it
        // before the text is read below.
        using (var csv = new CsvWriter(writer, new CsvConfiguration(CultureInfo.InvariantCulture), true))
        {
            csv.Context.RegisterClassMap<ResultClassMap>();
            csv.WriteRecords(_analysis.Results);
        }

        var lines = writer.ToString().Split("\r\n");
        // Headers that contain a comma are quoted. The γ column header takes its unit from the
        // session, here МЕ/мл.
        Assert.StartsWith("Номер образца,\"Идентификатор (ФИО, шифр, др.)\",", lines[0]);
        Assert.Contains("\"ИНФ-γ ОКО, МЕ/мл\"", lines[0]);
        // Empty fields still get commas, so every row has as many columns as the header. Δγ keeps
        // its point, "15.5", under the invariant culture.
        Assert.Equal("1,Иванов,,,,,,,,15.5,положительный,", lines[1]);
        Assert.Equal("2,Петров,,,,,,,,,,", lines[2]);
    }
}
