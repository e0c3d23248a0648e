// Stand-in for the OxyPlot.Wpf package, which is not served here: PngExporter and a PlotView
// that shows its model, only as far as the project's files use them. Both hand on to
// OxyPlot.SkiaSharp's PngExporter; the view shows the model rendered to a PNG at its size.
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Imaging;

[assembly: XmlnsDefinition("http://oxyplot.org/wpf", "OxyPlot.Wpf")]

namespace OxyPlot.Wpf;

public class PngExporter
{
    public int Width { get; set; }
    public int Height { get; set; }

    // Leaves the stream at the end of the image, as a writer does.
    public void Export(IPlotModel model, Stream stream) =>
        new OxyPlot.SkiaSharp.PngExporter { Width = Width, Height = Height }.Export(model, stream);
}

public class PlotView : Decorator, IPlotView
{
    public static readonly DependencyProperty ModelProperty = DependencyProperty.Register(
        nameof(Model), typeof(PlotModel), typeof(PlotView),
        new PropertyMetadata(null, (d, e) => ((PlotView)d).OnModelChanged((PlotModel)e.OldValue)));

    private readonly Image _image = new();

    public PlotView()
    {
        Child = _image;
        SizeChanged += (_, _) => Render();
        Loaded += (_, _) => { Attach(); Render(); };
        Unloaded += (_, _) => Detach(Model);
    }

    public PlotModel Model
    {
        get => (PlotModel)GetValue(ModelProperty);
        set => SetValue(ModelProperty, value);
    }

    private void OnModelChanged(PlotModel old)
    {
        Detach(old);
        if (IsLoaded) Attach();
        Render();
    }

    // Attached, the model's InvalidatePlot reaches this view; only one view may hold a model.
    private void Attach()
    {
        if (Model != null && Model.PlotView == null) ((IPlotModel)Model).AttachPlotView(this);
    }

    private void Detach(PlotModel model)
    {
        if (model?.PlotView == this) ((IPlotModel)model).AttachPlotView(null);
    }

    private void Render()
    {
        int width = (int)ActualWidth, height = (int)ActualHeight;
        if (Model == null || width < 1 || height < 1)
        {
            _image.Source = null;
            return;
        }
        using var stream = new MemoryStream();
        new PngExporter { Width = width, Height = height }.Export(Model, stream);
        stream.Position = 0;
        _image.Source = BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
    }

    public void InvalidatePlot(bool updateData = true) => Dispatcher.InvokeAsync(Render);

    PlotModel IPlotView.ActualModel => Model;
    Model IView.ActualModel => Model;
    IController IView.ActualController => null;
    OxyRect IView.ClientArea => new(0, 0, ActualWidth, ActualHeight);
    void IPlotView.HideTracker() { }
    void IPlotView.ShowTracker(TrackerHitResult trackerHitResult) { }
    void IPlotView.SetClipboardText(string text) { }
    void IView.SetCursorType(CursorType cursorType) { }
    void IView.HideZoomRectangle() { }
    void IView.ShowZoomRectangle(OxyRect rectangle) { }
}
