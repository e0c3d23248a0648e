/*
 * Tests DataViewModel, Utilities and SessionsService under the ru-RU culture. The tests cover
 * normalizing numbers to the culture's comma form and reading calibrator γ with either separator.
 * They also check how switching between the full and half plate resizes the sample list and moves
 * the calibrator row, and how SetCalibrators fills that row. The last test saves a study to JSON,
 * opens it into fresh view models and compares the two by serializing both again.
 */
using System.Globalization;
using Igra.Services;
using Igra.ViewModels;
using Xunit;

namespace Igra.Tests;

public class DataTests
{
    public DataTests()
    {
        CultureInfo.CurrentCulture = new CultureInfo("ru-RU");
    }

    /// <summary>
    /// Returns the γ values of the calibrator cells in one template row, read left to right.
    /// </summary>
    private static double[] CalibratorRow(DataViewModel data, int row) => data.CellTemplates[row]
        .Where(x => x.Type == TabletCellType.Calibrator)
        .Select(x => x.Gamma)
        .ToArray();

    [Theory]
    [InlineData("0.5", true, "0,5")]
    [InlineData(" 0,50", true, "0,5")]
    [InlineData("0,5", false, "0,5")]
    [InlineData("abc", false, "abc")]
    public void TryNormalizeDoubleWritesTheCultureForm(string text, bool changed, string normalized)
    {
        // The method returns true only when the text had to change. "0,5" is already in ru-RU form
        // and gives false, and "abc" gives false and is left as it is.
        Assert.Equal(changed, Utilities.TryNormalizeDouble(text, out var result));
        Assert.Equal(normalized, result);
    }

    [Theory]
    [InlineData("12.5", 12.5)]
    [InlineData("12,5", 12.5)]
    [InlineData("x", 0)]
    public void CalibratorGammaReadsBothSeparators(string rawGamma, double gamma)
    {
        // Text that is not a number gives γ 0.
        Assert.Equal(gamma, new CalibratorViewModel { RawGamma = rawGamma }.Gamma);
    }

    [Fact]
    public void LayoutChangeAddsOrRemovesSamplesAtTheEnd()
    {
        var data = new DataViewModel();
        // The full plate has 28 samples, with its calibrators in row 3 (D).
        Assert.Equal(28, data.Samples.Count);
        Assert.Equal(new[] { 200, 50, 12.5, 3.125, 0, 0 }, CalibratorRow(data, 3));
        var first = data.Samples[0];

        data.IsHalfTemplate = true;

        Assert.Equal(12, data.Samples.Count);
        // The sample object is kept, not recreated. The half plate keeps the first 12 samples and
        // moves the calibrators to row 4 (E).
        Assert.Same(first, data.Samples[0]);
        Assert.Equal(Enumerable.Range(1, 12).Select(x => x.ToString()), data.Samples.Select(x => x.Name));
        Assert.Equal(new[] { 200, 50, 12.5, 3.125, 0, 0 }, CalibratorRow(data, 4));

        data.IsHalfTemplate = false;

        // Switching back appends samples up to 28 again.
        Assert.Equal("28", data.Samples.Last().Name);
    }

    [Fact]
    public void CalibratorsFillTheColumnsInDescendingOrder()
    {
        var data = new DataViewModel();
        var changed = 0;
        data.CellTemplates[3][1].PropertyChanged += (_, _) => changed++;

        // The input order is 0, 100, 25. The row is sorted descending and padded with 0 to six
        // columns, in both calibrator rows.
        data.SetCalibrators(new[] { "0", "100", "25" }.Select(x => new CalibratorViewModel { RawGamma = x }));

        Assert.Equal(new double[] { 100, 25, 0, 0, 0, 0 }, CalibratorRow(data, 3));
        Assert.Equal(new double[] { 100, 25, 0, 0, 0, 0 }, CalibratorRow(data, 4));
        // The column header text is built from γ: the column holding 25 is titled "K25".
        Assert.Equal("K25", data.CellTemplates[3][1].LeftHeader);
        // Refilling the row must notify the existing template cell and not just replace it.
        Assert.True(changed > 0);
    }

    [Fact]
    public void StudyFileOpensWithTheSameInformationAndData()
    {
        var information = new InformationViewModel
        {
            Organization = "Лаборатория",
            TestType = TestType.User,
            Test = "Тест",
            Batch = "12",
            Date = new DateTime(2026, 12, 1),
            OperatorName = "Петров",
        };
        var data = new DataViewModel { IsHalfTemplate = true, MeasureUnit = MeasureUnit.MePerMl };
        data.Samples[2].Identifier = "Иванов";
        data.Samples[2].Date = "01.12.2026";
        data.Samples[2].AdditionalInformation = "повторно";
        data.Samples[2].IsChecked = true;
        data.Values[(0, 1)] = "0,25";
        data.SetCalibrators(new[] { "300", "30", "0" }.Select(x => new CalibratorViewModel { RawGamma = x }));

        var json = SessionsService.Serialize(information, data);
        // The calibrators' optical densities belong to the analysis, not to the file.
        Assert.DoesNotContain("OpticalDensity", json);
        var openedInformation = new InformationViewModel();
        var openedData = new DataViewModel();
        SessionsService.Deserialize(json, openedInformation, openedData);

        // Comparing the two serializations checks every saved field at once. The asserts below
        // pick out single fields as examples.
        Assert.Equal(SessionsService.Serialize(information, data), SessionsService.Serialize(openedInformation, openedData));
        Assert.Equal("Петров", openedInformation.OperatorName);
        Assert.Equal(new DateTime(2026, 12, 1), openedInformation.Date);
        Assert.Equal(12, openedData.Samples.Count);
        Assert.Equal("Иванов", openedData.Samples[2].Identifier);
        Assert.True(openedData.Samples[2].IsChecked);
        Assert.Equal("0,25", openedData.Values[(0, 1)]);
        Assert.Equal(MeasureUnit.MePerMl, openedData.MeasureUnit);
        // The saved calibrators 300, 30, 0 come back padded to six columns.
        Assert.Equal(new double[] { 300, 30, 0, 0, 0, 0 }, CalibratorRow(openedData, 3));
    }
}
