using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TelreRex.Client;
using TelreRex.UICommon;

namespace TelreRex.Reports.PeopleCounter.ViewModels;

/// <summary>
/// Saves a report view as an image: the view is laid out at its own Width and Height (or as it
/// measures), rendered and encoded in the format the options give, on the view's dispatcher.
/// </summary>
public class PeopleCounterPngExport : IEventsExport
{
    private readonly FrameworkElement _view;

    public PeopleCounterPngExport(FrameworkElement view)
    {
        _view = view ?? throw new ArgumentNullException(nameof(view));
    }

    public Task SaveAsync(string filePath, CancellationToken cancellationToken, ImageFileFormat imageFormat)
    {
        return _view.Dispatcher.InvokeAsync(() =>
        {
            var size = new Size(
                double.IsNaN(_view.Width) ? double.PositiveInfinity : _view.Width,
                double.IsNaN(_view.Height) ? double.PositiveInfinity : _view.Height);
            _view.Measure(size);
            _view.Arrange(new Rect(_view.DesiredSize));
            _view.UpdateLayout();

            var bitmap = new RenderTargetBitmap(
                Math.Max(1, (int)Math.Ceiling(_view.ActualWidth)),
                Math.Max(1, (int)Math.Ceiling(_view.ActualHeight)),
                96, 96, PixelFormats.Pbgra32);
            bitmap.Render(_view);

            using var stream = File.Create(filePath);
            bitmap.SaveTo(stream, imageFormat);
        }, System.Windows.Threading.DispatcherPriority.Normal, cancellationToken).Task;
    }
}
