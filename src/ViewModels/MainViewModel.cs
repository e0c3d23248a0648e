using Igra.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace Igra.ViewModels;

/// <summary>
/// The main window: the page it shows, the welcome page or a study, and the settings and about
/// windows.
/// </summary>
public partial class MainViewModel : ObservableObject
{
    private readonly WelcomeViewModel _welcome;
    private readonly WindowsService _windowsService;

    [ObservableProperty] private ObservableObject _currentPage;

    public MainViewModel(WelcomeViewModel welcome, WindowsService windowsService)
    {
        _welcome = welcome;
        _windowsService = windowsService;
        _currentPage = welcome;
    }

    [RelayCommand]
    private void Home()
    {
        CurrentPage = _welcome;
    }

    [RelayCommand]
    private void ShowSettings()
    {
        _windowsService.ShowSettings();
    }

    [RelayCommand]
    private void ShowAbout()
    {
        _windowsService.ShowAbout();
    }
}
