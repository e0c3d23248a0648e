/*
 * Button cell that shows a sample's name and toggles the sample's IsChecked on click. The view
 * model holds the only state. Painting reads IsChecked to choose an accent-coloured or light
 * rounded background, with white or black text. A weak PropertyChanged subscription, limited to
 * IsChecked, repaints the worksheet whenever the flag changes, whether from this cell or from
 * elsewhere.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Igra.ViewModels;
using unvell.ReoGrid;
using unvell.ReoGrid.CellTypes;
using unvell.ReoGrid.Graphics;
using unvell.ReoGrid.Rendering;
using Point = unvell.ReoGrid.Graphics.Point;
using Rectangle = unvell.ReoGrid.Graphics.Rectangle;

namespace Igra.ReoGrid;

[Serializable]
public class ToggleButtonCell : ButtonCell
{
    #region Constants

    private const double _paddingVertical   = 4;
    private const double _paddingHorizontal = 3;

    #endregion

    #region Fields

    [NonSerialized]
    private readonly SampleViewModel _sample;

    #endregion

    #region Constructors

    public ToggleButtonCell(SampleViewModel sample)
        : base(string.Empty)
    {
        _sample = sample;
        // The weak subscription keeps the sample from holding this cell alive.
        PropertyChangedEventManager.AddHandler(sample, Sample_PropertyChanged, nameof(SampleViewModel.IsChecked));
    }

    #endregion

    #region Methods

    public override void OnSetup(Cell cell)
    {
        base.OnSetup(cell);
    }

    public override void PerformClick()
    {
        // The flag is flipped before base.PerformClick, so anything reacting to the base click
        // sees the new value.
        _sample.IsChecked = !_sample.IsChecked;
        base.PerformClick();
    }

    public override void OnPaint(CellDrawingContext dc)
    {
        DrawBackground();

        // The text area spans the full cell height, inset 3 on each side, and the name is centred
        // both ways.
        var contentBounds = new Rectangle(Bounds.Left + _paddingHorizontal, Bounds.Top, Math.Max(0, Bounds.Width - _paddingHorizontal * 2), Bounds.Height);
        var foregroundColor = GetForegroundColor();

        // Display text
        dc.Graphics.DrawText(_sample.Name, "Segoe UI", 11, foregroundColor, contentBounds, unvell.ReoGrid.ReoGridHorAlign.Center, unvell.ReoGrid.ReoGridVerAlign.Middle);

        void DrawBackground()
        {
            if (Bounds.Width < 0 || Bounds.Height < 0)
            {
                return;
            }

            var backgroundColor = new SolidColorBrush(GetBackgroundColor());
            // Drawn on the WPF drawing surface to get 4-unit corner radii; the pen uses the fill
            // brush, so the outline blends into the fill.
            dc.Graphics.PlatformGraphics.DrawRoundedRectangle(backgroundColor, new System.Windows.Media.Pen(backgroundColor, 1), new Rect(Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height), 4, 4);
        }
    }

    public override ICellBody Clone()
    {
        return new ToggleButtonCell(_sample);
    }

    private Color GetBackgroundColor()
    {
        if (_sample.IsChecked)
        {
            // Needs an application-level resource with this key holding a Color: FindResource
            // throws when the key is missing, and the cast fails on any other type.
            return (Color)Application.Current.FindResource("SystemAccentColorSecondary");
        }

        return Color.FromArgb(255, 250, 250, 250);
    }

    private SolidColor GetForegroundColor()
    {
        if (_sample.IsChecked)
            return SolidColor.White;

        return SolidColor.Black;
    }

    private void Sample_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Fires for IsChecked changes only and asks the whole worksheet to redraw; it does nothing
        // while the body has no cell or worksheet.
        Cell?.Worksheet?.RequestInvalidate();
    }

    #endregion
}
