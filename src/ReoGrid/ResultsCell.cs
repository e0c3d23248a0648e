/*
 * Cell body that fills the whole cell with a flat light background and then draws the cell's text
 * over it, with no interaction of its own. It holds no instance state, so Clone just returns a new
 * instance.
 */
using System;
using unvell.ReoGrid;
using unvell.ReoGrid.CellTypes;
using unvell.ReoGrid.Graphics;
using unvell.ReoGrid.Rendering;

namespace Igra.ReoGrid;

[Serializable]
public class ResultsCell : CellBody
{
    #region Fields

    private static SolidColor _backgroundColor = SolidColor.FromArgb(255, 250, 250, 250);

    #endregion

    #region Methods

    public override void OnPaint(CellDrawingContext dc)
    {
        DrawBackground();
    
        dc.DrawCellText();
    
        void DrawBackground()
        {
            if (Bounds.Width < 0 || Bounds.Height < 0)
            {
                return;
            }
    
            dc.Graphics.DrawAndFillRectangle(Bounds, _backgroundColor, _backgroundColor);
        }
    }
    
    public override ICellBody Clone()
    {
        return new ResultsCell();
    }
    
    #endregion
}
