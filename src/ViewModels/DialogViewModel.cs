using CommunityToolkit.Mvvm.ComponentModel;

namespace Igra.ViewModels;

/// <summary>
/// A view model shown in a modal window by WindowsService.
/// </summary>
public abstract class DialogViewModel : ObservableObject
{
    public event EventHandler<bool> CloseRequested;

    /// <summary>
    /// Ends the dialog; WindowsService.ShowDialog returns the result.
    /// </summary>
    public void CloseDialog(bool result) => CloseRequested?.Invoke(this, result);
}
