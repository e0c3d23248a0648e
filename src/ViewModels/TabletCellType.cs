namespace Igra.ViewModels;

/// <summary>
/// Defines possible well types.
/// </summary>
public enum TabletCellType
{
    /// <summary>
    /// Zero marks a well with no assigned role.
    /// </summary>
    None = 0,
    TAntigen = 1,
    NegativeControl = 2,
    PositiveControl = 3,
    Calibrator = 4
}
