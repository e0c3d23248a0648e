/*
 * Cell body that renders one well of a tablet layout from a TabletCellTemplate and raises Click
 * when pressed. A press takes two steps. Mouse-down inside the cell or Space key-down sets
 * _isPressed. A matching mouse-up inside the cell or Space key-up clears it and fires Click.
 * Painting fills a background chosen by the template's Type, and for calibrators by its Gamma. It
 * then draws the two headers in a 20-unit strip at the top and the cell's display text below.
 * Template changes arrive through a weak event and only trigger a worksheet repaint.
 */
using System;
using System.Windows;
using Igra.ViewModels;
using unvell.ReoGrid;
using unvell.ReoGrid.CellTypes;
using unvell.ReoGrid.Events;
using unvell.ReoGrid.Graphics;
using unvell.ReoGrid.Interaction;
using unvell.ReoGrid.Rendering;
using Point = unvell.ReoGrid.Graphics.Point;
using Rectangle = unvell.ReoGrid.Graphics.Rectangle;

namespace Igra.ReoGrid;

[Serializable]
public class TabletCell : CellBody
{
    #region Constants

    private const double _paddingVertical   = 4;
    private const double _paddingHorizontal = 3;

    #endregion

    #region Fields

    [NonSerialized]
    private readonly TabletCellTemplate _tabletCellTemplate;

    private static SolidColor _noneColor                 = SolidColor.FromArgb(255, 250, 250, 250);
    private static SolidColor _tAntigenColor             = new SolidColor(169, 207, 146);
    private static SolidColor _negativeControlColor      = new SolidColor(226, 239, 221);
    private static SolidColor _positiveControlColor      = new SolidColor(82, 131, 50);
    private static SolidColor _calibratorColor           = new SolidColor(0, 0, 0, 2);
    private static SolidColor _calibrator1Color          = new SolidColor(130, 61, 10);
    private static SolidColor _calibrator2Color          = new SolidColor(206, 86, 8);
    private static SolidColor _calibrator3Color          = new SolidColor(244, 175, 133);
    private static SolidColor _calibrator4Color          = new SolidColor(252, 229, 215);

    /// <summary>
    /// A release raises Click only if a press was recorded first, so a press that begins elsewhere
    /// and ends on this cell is ignored.
    /// </summary>
    private bool _isPressed = false;

    #endregion

    #region Events

    /// <summary>
    /// Starts with an empty delegate so Invoke needs no null check; subscribers are kept out of
    /// serialization.
    /// </summary>
    [field: NonSerialized]
    public event EventHandler<CellEventArgs> Click = delegate { };

    #endregion

    #region Constructors

    public TabletCell(TabletCellTemplate tabletCellTemplate)
    {
        _tabletCellTemplate = tabletCellTemplate;
        // The weak subscription means the template's event does not keep this cell alive.
        WeakEventManager<TabletCellTemplate, System.ComponentModel.PropertyChangedEventArgs>.AddHandler(tabletCellTemplate, "PropertyChanged", TabletCellTemplate_PropertyChanged);
    }

    #endregion

    #region Methods

    public override bool OnMouseDown(CellMouseEventArgs e)
    {
        if (Bounds.Contains(e.RelativePosition))
        {
            _isPressed = true;
        }

        // Returns false, so the event is not claimed as handled.
        return false;
    }

    public override bool OnMouseUp(CellMouseEventArgs e)
    {
        if (_isPressed)
        {
            _isPressed = false;

            // Releasing outside the bounds cancels the press: the flag is still cleared, but no
            // Click is raised.
            if (Bounds.Contains(e.RelativePosition))
            {
                Click.Invoke(this, new CellEventArgs(Cell));
            }
        }

        return false;
    }

    public override bool OnKeyDown(KeyCode keyCode)
    {
        if (keyCode == KeyCode.Space)
        {
            _isPressed = true;
        }

        return false;
    }

    public override bool OnKeyUp(KeyCode keyCode)
    {
        if (_isPressed && keyCode == KeyCode.Space)
        {
            _isPressed = false;
            // A key release has no position check: any Space key-up after a Space key-down on this
            // body counts as a click.
            Click.Invoke(this, new CellEventArgs(Cell));
        }

        return false;
    }

    public override void OnPaint(CellDrawingContext dc)
    {
        DrawBackground();

        var foregroundColor = GetForegroundColor();

        // Header 1
        var leftCenter = (Bounds.Left + Bounds.Right) / 2;
        // Each header is half the width minus 6, clamped at 0. A 100-wide cell gives two 44-wide
        // headers, at Left+3 and at leftCenter+3 = Left+53.
        var headerLeft  = new Rectangle(Bounds.Left + _paddingHorizontal, Bounds.Top, Math.Max(0, Bounds.Width / 2 - _paddingHorizontal * 2), 20);
        dc.Graphics.DrawText(_tabletCellTemplate.LeftHeader, "Segoe UI", 8, foregroundColor, headerLeft, unvell.ReoGrid.ReoGridHorAlign.Left, unvell.ReoGrid.ReoGridVerAlign.Middle);

        var headerRight = new Rectangle(leftCenter + _paddingHorizontal, Bounds.Top, Math.Max(0, Bounds.Width / 2 - _paddingHorizontal * 2), 20);
        dc.Graphics.DrawText(_tabletCellTemplate.RightHeader, "Segoe UI", 8, foregroundColor, headerRight, unvell.ReoGrid.ReoGridHorAlign.Left, unvell.ReoGrid.ReoGridVerAlign.Middle);

        // Display text
        var contentBounds = new unvell.ReoGrid.Graphics.Rectangle(Bounds.Left + _paddingHorizontal, Bounds.Top + 20,
            Math.Max(0, Bounds.Width - _paddingHorizontal * 2), Math.Max(0, Bounds.Height - 20));
        // The text area lies below the 20-unit header strip, inset 3 on each side; a 50-high cell
        // leaves a 30-high area with the text centred vertically.
        dc.Graphics.DrawText(Cell.DisplayText, "Segoe UI Bold", 12, foregroundColor, contentBounds, unvell.ReoGrid.ReoGridHorAlign.Left, unvell.ReoGrid.ReoGridVerAlign.Middle);

        void DrawBackground()
        {
            // Only negative sizes skip the fill; zero-sized bounds still draw.
            if (Bounds.Width < 0 || Bounds.Height < 0)
            {
                return;
            }

            var bgColor = GetBackgroundColor();
            dc.Graphics.DrawAndFillRectangle(Bounds, bgColor, bgColor);
        }
    }

    public override ICellBody Clone()
    {
        // The clone subscribes to the same template, so both copies repaint on its changes; Click
        // handlers are not copied.
        return new TabletCell(_tabletCellTemplate);
    }

    private SolidColor GetBackgroundColor()
    {
        if (_tabletCellTemplate.Type == TabletCellType.NegativeControl)
            return _negativeControlColor;
        else if (_tabletCellTemplate.Type == TabletCellType.TAntigen)
            return _tAntigenColor;
        else if (_tabletCellTemplate.Type == TabletCellType.PositiveControl)
            return _positiveControlColor;
        else if (_tabletCellTemplate.Type == TabletCellType.Calibrator)
        {
            var gamma = _tabletCellTemplate.Gamma;

            // Strict lower bounds, each a quarter of the previous one. Gamma 60 gives
            // _calibrator1Color and 50 gives _calibrator2Color. Gamma 3.125 gives
            // _calibrator4Color, and 0 or below gives _calibratorColor.
            if (gamma > 50)
                return _calibrator1Color;
            else if (gamma > 12.5)
                return _calibrator2Color;
            else if (gamma > 3.125)
                return _calibrator3Color;
            else if (gamma > 0)
                return _calibrator4Color;
            else
                return _calibratorColor;
        }

        // Types not matched above fall through to the neutral light colour.
        return _noneColor;
    }

    private SolidColor GetForegroundColor()
    {
        // && binds tighter than ||. White text goes to every positive control, and to a calibrator
        // only when Gamma > 50, the same band that gets _calibrator1Color. Everything else gets
        // black.
        if (_tabletCellTemplate.Type == TabletCellType.PositiveControl || _tabletCellTemplate.Type == TabletCellType.Calibrator && _tabletCellTemplate.Gamma > 50)
            return SolidColor.White;

        return SolidColor.Black;
    }

    private void TabletCellTemplate_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // The null-conditional calls make this a no-op while the body has no cell or worksheet;
        // otherwise the whole worksheet is redrawn.
        Cell?.Worksheet?.RequestInvalidate();
    }

    #endregion
}
