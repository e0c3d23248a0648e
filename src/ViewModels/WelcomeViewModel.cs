/*
 * Starts a new study or opens a saved one, and shows it in the main window in place of the welcome
 * page.
 */
using Igra.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace Igra.ViewModels;

public partial class WelcomeViewModel : ObservableObject
{
    private readonly SessionsService _sessionsService;

    public WelcomeViewModel(SessionsService sessionsService)
    {
        _sessionsService = sessionsService;
    }

    [RelayCommand]
    private void NewSession()
    {
        // Create also makes this study the current one for the page commands.
        App.GetService<MainViewModel>().CurrentPage = _sessionsService.Create();
    }

    [RelayCommand]
    private void OpenSession()
    {
        // Cancelling the file dialog leaves the welcome page.
        if (_sessionsService.Open() is { } session)
            App.GetService<MainViewModel>().CurrentPage = session;
    }
}
