using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Subjects;
using Igra.Accessors;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace Igra.ViewModels;

/// <summary>
/// The printable conclusion. AnalysisViewModel fills Results and picks ByName or ByList; the sheet
/// is built by ReoGridReportBehavior, which also prints and saves on the signals below.
/// </summary>
public partial class ReportViewModel : ObservableObject
{
    [ObservableProperty] private bool _isEnabled;
    [ObservableProperty] private bool _byName;
    [ObservableProperty] private bool _byList;

    public ObservableCollection<ResultViewModel> Results { get; } = new();

    public Subject<Unit> PrintSubject { get; } = new();
    public Subject<Unit> SaveToExcelSubject { get; } = new();

    [RelayCommand]
    private void Print()
    {
        PrintSubject.OnNext(Unit.Default);
    }

    [RelayCommand]
    private void SaveToExcel()
    {
        SaveToExcelSubject.OnNext(Unit.Default);
    }

    [RelayCommand]
    private void Backward()
    {
        var session = SessionAccessor.Instance;
        session.SelectedPage = session.Pages.OfType<AnalysisViewModel>().First();
    }
}
