/*
 * Keeps an editable list of calibrators for a dialog and shows it to the view through a collection
 * view sorted by Gamma. The add and remove commands change the list, then raise change notices for
 * the count-based properties and refresh whether remove can run. Saving closes the dialog with
 * true.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace Igra.ViewModels;

public partial class CalibratorsViewModel : DialogViewModel
{
    [ObservableProperty] private MeasureUnit _measureUnit;
    
    [ObservableProperty] private ObservableCollection<CalibratorViewModel> _calibrators = new();
    
    private readonly CollectionViewSource _calibratorsViewSource;
    
    public CalibratorsViewModel()
    {
        // Live sorting re-orders the view whenever a calibrator's Gamma changes, so gammas 1.0,
        // 2.2, 1.8 show as 2.2, 1.8, 1.0.
        _calibratorsViewSource = new CollectionViewSource
        {
            Source = _calibrators,
            IsLiveSortingRequested = true,
            LiveSortingProperties = { nameof(CalibratorViewModel.Gamma) }
        };

        _calibratorsViewSource.SortDescriptions.Add(
            new SortDescription(nameof(CalibratorViewModel.Gamma), ListSortDirection.Descending));

        CalibratorsView = _calibratorsViewSource.View;
    }

    public ICollectionView CalibratorsView { get; }
    
    /// <summary>
    /// Removal is disabled at one item, so the remove command never empties the list.
    /// </summary>
    public bool CanRemoveCalibrator => Calibrators.Count > 1;
    
    public bool ShowWarning => Calibrators.Count < 4;
    
    [RelayCommand] 
    private void AddCalibrator()
    {
        DoAddCalibrator();
    }
    
    [RelayCommand(CanExecute = nameof(CanRemoveCalibrator))] 
    private void RemoveCalibrator(object parameter)
    {
        if (parameter is not CalibratorViewModel calibrator)
            return;
        
        DoRemoveCalibrator(calibrator);
    }
    
    [RelayCommand] 
    private void SaveChanges()
    {
        CloseDialog(true);
    }
    
    private void DoAddCalibrator()
    {
        var calibrator = new CalibratorViewModel();
        Calibrators.Add(calibrator);
        OnPropertyChanged(nameof(CanRemoveCalibrator));
        OnPropertyChanged(nameof(ShowWarning));
        // The toolkit command does not re-query CanExecute by itself, so without this the remove
        // button keeps its old enabled state.
        RemoveCalibratorCommand.NotifyCanExecuteChanged();
    }

    private void DoRemoveCalibrator(CalibratorViewModel calibrator)
    {
        // The calibrator must be in the list; otherwise IndexOf gives -1 and RemoveAt throws.
        var index = Calibrators.IndexOf(calibrator);
        Calibrators.RemoveAt(index);
        OnPropertyChanged(nameof(CanRemoveCalibrator));
        OnPropertyChanged(nameof(ShowWarning));
        RemoveCalibratorCommand.NotifyCanExecuteChanged();
    }
}
