/*
 * Opens a local capture device whose index is the URI path, so a path of /0 gives device 0, and
 * fills the frame properties from it; reading frames is left to CaptureSource.
 */
using System;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using TelreRex.Analytics.Core;
using TelreRex.Analytics.Core.Configuration;
using TelreRex.Analytics.Core.Diagnostic;
using OpenCvSharp;

namespace TelreRex.Analytics.Sources;

[UriVideoSource("webcam")]
[UsedImplicitly]
public class CaptureDeviceSource : CaptureSource
{
    #region Constructors

    public CaptureDeviceSource([NotNull] SourceSection sourceConfiguration) :
        base(new Uri(sourceConfiguration.Uri).LocalPath,
            new Uri(sourceConfiguration.Uri).LocalPath)
    {
        var uri = new Uri(sourceConfiguration.Uri);
        if (uri is null) throw new ArgumentNullException(nameof(uri));

        // int.Parse runs outside the try, so a non-numeric path makes the constructor throw.
        var deviceID = int.Parse(uri.PathAndQuery.TrimStart('/'));

        try
        {
            Capture = new VideoCapture(deviceID);
            IsOpen = true;

            DeviceID = deviceID;
            FrameWidth = Capture.FrameWidth;
            FrameHeight = Capture.FrameHeight;
            FrameCount = -1;
            FPS = Capture.Fps;
        }
        catch
        {
            // If opening throws, the partly made capture is released and IsOpen is false, so
            // QueryFrame finds no capture and returns null.
            if (Capture is not null)
            {
                Capture.Dispose();
                Capture = null;
            }

            IsOpen = false;
        }
    }

    #endregion

    #region ICaptureSource Members

    public int DeviceID { get; }

    #endregion
}
