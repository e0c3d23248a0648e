/*
 * Paints the cell the same way as ResultsCell: a light fill over the cell bounds, then the cell's
 * text. With no instance state, Clone simply creates a new body.
 */
using System;
using unvell.ReoGrid;
using unvell.ReoGrid.CellTypes;
using unvell.ReoGrid.Graphics;
using unvell.ReoGrid.Rendering;

namespace Igra.ReoGrid;

[Serializable]
public class SamplesCell : CellBody
{
    private static SolidColor _backgroundColor = SolidColor.FromArgb(255, 250, 250, 250);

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
        return new SamplesCell();
    }
}
