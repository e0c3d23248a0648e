/*
 * Holds one study's four pages and the one shown. Each page finds its neighbour in Pages by type
 * to switch to it.
 */
using System.Collections.Generic;
using Igra.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace Igra.ViewModels;

/// <summary>
/// One study: its four pages, in the order they are worked through.
/// </summary>
public partial class SessionViewModel : ObservableObject
{
    [ObservableProperty] private ObservableObject _selectedPage;

    public SessionViewModel(InformationViewModel information, DataViewModel data, AnalysisViewModel analysis, ReportViewModel report)
    {
        Information = information;
        Data = data;
        Analysis = analysis;
        Report = report;
        Pages = new ObservableObject[] { information, data, analysis, report };
        // Set through the field, so no change notice goes out during construction. A study opens
        // on its information page.
        _selectedPage = information;
    }

    public InformationViewModel Information { get; }
    public DataViewModel Data { get; }
    public AnalysisViewModel Analysis { get; }
    public ReportViewModel Report { get; }
    public IReadOnlyList<ObservableObject> Pages { get; }

    [RelayCommand]
    private void Save()
    {
        App.GetService<SessionsService>().Save(this);
    }
}
