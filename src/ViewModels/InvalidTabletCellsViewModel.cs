using CommunityToolkit.Mvvm.Input;

namespace Igra.ViewModels;

/// <summary>
/// Lists the wells whose values are not numbers, by position (A1...).
/// </summary>
public partial class InvalidTabletCellsViewModel : DialogViewModel
{
    public InvalidTabletCellsViewModel(IReadOnlyList<string> cells)
    {
        Cells = cells;
    }

    public IReadOnlyList<string> Cells { get; }

    [RelayCommand]
    private void Close()
    {
        CloseDialog(false);
    }
}
