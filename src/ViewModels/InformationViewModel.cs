using System;
using System.Linq;
using Igra.Accessors;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace Igra.ViewModels;

/// <summary>
/// The study's information; the report prints it above the results.
/// </summary>
public partial class InformationViewModel : ObservableObject
{
    [ObservableProperty] private string _organization;
    [ObservableProperty] private TestType _testType;

    /// <summary>
    /// The text the report prints after «Тест:».
    /// </summary>
    [ObservableProperty] private string _test;

    [ObservableProperty] private string _batch;
    [ObservableProperty] private DateTime _date = DateTime.Today;
    [ObservableProperty] private string _operatorName;

    public static TestType[] TestTypes => Enum.GetValues<TestType>();

    [RelayCommand]
    private void Forward()
    {
        var session = SessionAccessor.Instance;
        session.SelectedPage = session.Pages.OfType<DataViewModel>().First();
    }
}
