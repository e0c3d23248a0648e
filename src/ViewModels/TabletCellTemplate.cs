using CommunityToolkit.Mvvm.ComponentModel;

namespace Igra.ViewModels;

/// <summary>
/// One well of a plate layout: its kind, and the sample number or the calibrator concentration.
/// </summary>
public partial class TabletCellTemplate : ObservableObject
{
    public TabletCellTemplate(TabletCellType type, double value = 0)
    {
        Type = type;
        if (type == TabletCellType.Calibrator)
            _gamma = value;
        else
            Number = (int)value;
    }

    public TabletCellType Type { get; }

    /// <summary>
    /// The sample number of a sample well; zero for calibrators and empty wells.
    /// </summary>
    public int Number { get; }

    /// <summary>
    /// The calibrator concentration; a change repaints the well.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(LeftHeader))]
    private double _gamma;

    public string LeftHeader => Type switch
    {
        TabletCellType.NegativeControl => "ОКО",
        TabletCellType.TAntigen => "Т-антиген",
        TabletCellType.PositiveControl => "ПКО",
        TabletCellType.Calibrator => $"K{Gamma:0.###}",
        _ => string.Empty,
    };

    public string RightHeader => Number > 0 ? Number.ToString() : string.Empty;
}
