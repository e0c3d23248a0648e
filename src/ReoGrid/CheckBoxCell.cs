/*
 * Check-box cell body bound to a ResultViewModel. It starts with the result's IsChecked and writes
 * every user toggle back to it. It paints a flat light background under the base check-box
 * content.
 */
using System;
using Igra.ViewModels;
using unvell.ReoGrid;
using unvell.ReoGrid.CellTypes;
using unvell.ReoGrid.Graphics;
using unvell.ReoGrid.Rendering;

namespace Igra.ReoGrid;

[Serializable]
public class CheckBoxCell : unvell.ReoGrid.CellTypes.CheckBoxCell
{
    #region Fields

    [NonSerialized]
    private ResultViewModel _result;

    private static SolidColor _backgroundColor = SolidColor.FromArgb(255, 250, 250, 250);

    #endregion

    #region Constructors

    public CheckBoxCell(ResultViewModel result)
        : base(result.IsChecked)
    {
        _result = result;
    }

    #endregion

    #region Methods

    public override void OnPaint(CellDrawingContext dc)
    {
        DrawBackground();
        
        if (ContentBounds.Width > 0 || ContentBounds.Height > 0)
            OnContentPaint(dc);

        void DrawBackground()
        {
            if (Bounds.Width < 0 || Bounds.Height < 0)
            {
                return;
            }

            dc.Graphics.DrawAndFillRectangle(Bounds, _backgroundColor, _backgroundColor);
        }
    }

    public override void ToggleCheckStatus()
    {
        base.ToggleCheckStatus();
        // Runs after the base toggle, so IsChecked already holds the new state when it is copied
        // into the view model.
        _result.IsChecked = IsChecked;
    }

    /// <summary>
    /// The clone shares the same view model, so toggling either copy updates the same result.
    /// </summary>
    public override ICellBody Clone()
    {
        return new CheckBoxCell(_result);
    }
    #endregion
}
