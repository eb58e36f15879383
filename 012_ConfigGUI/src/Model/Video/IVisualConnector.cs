/*
 * Render target that produces WPF BitmapSource frames. It holds the current main image, its size,
 * timestamp and fps, the status of the main and websocket connections, and the overlay drawables.
 * UpdateTimeProperties takes the timestamp of the next frame.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ConfigGUI.ViewModel;
using PixelFormat = System.Windows.Media.PixelFormat;

namespace ConfigGUI.Model.Video;

public interface IVisualConnector : TelreRex.Play.Rendering.IRenderTarget<BitmapSource>
{
    BitmapSource? MainImage { get; set; }

    ConnectionStatus MainStatus { get;  }
    ConnectionStatus WebSocketStatus { get; }
    int MainFrameHeight { get; set; }
    int MainFrameWidth { get; set; }
    DateTime MainTimestamp { get; set; }
    int Fps { get; set; }
    void UpdateTimeProperties(DateTime nextFrameTimestamp);
    void StopMainVideo();
    void ChangeStatus(ConnectionStatusType status, string message);
    CompositeDrawable Drawables { get; }
}
