using System;
using unvell.ReoGrid;
using unvell.ReoGrid.CellTypes;
using unvell.ReoGrid.Graphics;
using unvell.ReoGrid.Rendering;

namespace Igra.ReoGrid;

/// <summary>
/// Column header body that draws its caption left-aligned, starting where the text of the cells
/// below starts, instead of the grid's centred header text.
/// </summary>
[Serializable]
public class AlignedHeaderBody : HeaderBody
{
    #region Constants

    /// <summary>
    /// The cells' left padding (3) plus one indent step (3), as the samples sheet sets them.
    /// </summary>
    private const double _paddingHorizontal = 6;

    #endregion

    #region Fields

    private readonly string _caption;

    private static SolidColor _foregroundColor = SolidColor.Black;

    #endregion

    #region Constructors

    public AlignedHeaderBody(string caption)
    {
        _caption = caption;
    }

    #endregion

    #region Methods

    public override void OnPaint(CellDrawingContext dc)
    {
        // A header narrower than the padding draws nothing rather than a negative-width caption.
        var captionBounds = new Rectangle(Bounds.Left + _paddingHorizontal, Bounds.Top,
            Math.Max(0, Bounds.Width - _paddingHorizontal * 2), Bounds.Height);
        dc.Graphics.DrawText(_caption, "Segoe UI", 9, _foregroundColor, captionBounds, ReoGridHorAlign.Left, ReoGridVerAlign.Middle);
    }

    #endregion
}
