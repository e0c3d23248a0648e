using CommunityToolkit.Mvvm.ComponentModel;

namespace Igra.ViewModels;

public partial class SampleViewModel : ObservableObject
{
    /// <summary>
    /// The sample number from the plate layout.
    /// </summary>
    [ObservableProperty] private string _name;
    [ObservableProperty] private string _identifier;
    [ObservableProperty] private string _date;
    [ObservableProperty] private string _additionalInformation;
    [ObservableProperty] private bool _isChecked;
}
