/*
 * Describes one reference check: a threshold, its display text, the measured value and a
 * conclusion, with a name that follows the current measure unit.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Igra.Services;

namespace Igra.ViewModels;

public partial class BenchmarkViewModel : ObservableObject
{
    /// <summary>
    /// Recomputed on every read; only a MeasureUnit change raises its change notification.
    /// </summary>
    public string Name => string.Format(NameTemplate, MeasureUnitService.MeasureUnitToString(MeasureUnit));

    public string NameTemplate { get; set; } = string.Empty;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(Name))]
    private MeasureUnit _measureUnit;

    [ObservableProperty]
    private string _rawReferenceValue;
    [ObservableProperty]
    private double _referenceValue;

    [ObservableProperty]
    private double? _value;

    [ObservableProperty]
    private string _conclusion;
}
