/*
 * Holds one sample's result as bindable properties generated from these fields: the sample's
 * details, the raw control, T-antigen and delta readings, and the interpretation and conclusion
 * texts.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Igra.ViewModels;

/// <summary>
/// One sample's result. Numbers are kept as text in the invariant culture.
/// </summary>
public partial class ResultViewModel : ObservableObject
{
    [ObservableProperty] private string _name;
    [ObservableProperty] private string _identifier;
    [ObservableProperty] private string _date;
    [ObservableProperty] private string _additionalInformation;
    [ObservableProperty] private bool _isChecked;

    /// <summary>
    /// Each raw value is a plain string, so this class neither parses nor rounds it; changing one
    /// only raises PropertyChanged.
    /// </summary>
    [ObservableProperty] private string _rawNegativeControlOpticalDensity;
    [ObservableProperty] private string _rawNegativeControlGamma;
    [ObservableProperty] private string _rawTAntigenOpticalDensity;
    [ObservableProperty] private string _rawTAntigenGamma;
    [ObservableProperty] private string _rawPositiveControlOpticalDensity;
    [ObservableProperty] private string _rawDeltaGamma;

    [ObservableProperty] private string _interpretation;

    /// <summary>
    /// The user's comment.
    /// </summary>
    [ObservableProperty] private string _conclusion;
}
