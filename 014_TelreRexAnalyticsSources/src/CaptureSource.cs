/*
 * Reads frames from an OpenCV VideoCapture that a derived source sets in Capture. Each QueryFrame
 * releases the previous Mat, grabs and retrieves the next one, and wraps it as a GPU raster frame.
 * It then reads the capture's frame position to set FrameID and Timestamp for the next frame. All
 * access to Capture and CurrentMat goes through SyncRoot, and any exception closes the capture,
 * after which queries return null.
 */
using System;
using Microsoft.Extensions.Logging;
using TelreRex.Analytics.Core;
using TelreRex.Analytics.Core.Diagnostic;
using OpenCvSharp;

namespace TelreRex.Analytics.Sources;

public abstract class CaptureSource : VideoSourceBase
{
    #region Attributes

    protected object SyncRoot { get; } = new();

    protected VideoCapture? Capture { get; set; }

    protected Mat? CurrentMat { get; private set; }

    #endregion

    #region Constructors

    protected CaptureSource(string connectionPoint, string uniqueLocation) :
        base(connectionPoint, uniqueLocation)
    {
    }

    #endregion

    #region ICaptureSource Members

    public VideoFrame? CurrentFrame { get; protected set; }

    //  read-only Properties
    [Diagnostic]
    public long Timestamp { get; protected set; }

    [Diagnostic]
    public TimeSpan Duration { get; protected set; }

    public double FPS { get; protected set; }
    public int FrameID { get; protected set; }
    public int FrameWidth { get; protected set; }
    public int FrameHeight { get; protected set; }
    public int FrameCount { get; protected set; }

    #endregion

    #region Implementation

    public override VideoFrame? QueryFrame()
    {
        try
        {
            lock (SyncRoot)
            {
                if (Capture is not null)
                {
                    if (CurrentMat is not null && !CurrentMat.Empty()) CurrentMat.Release();

                    DecodingTime.Start();
                    CurrentMat = Capture.Grab() ? Capture.RetrieveMat() : null;
                    DecodingTime.Stop();

                    if (CurrentMat is not null && !CurrentMat.Empty())
                    {
                        // The frame takes the FrameID and Timestamp computed after the previous
                        // grab; CalcNextFrameProperties then reads the new position.
                        CurrentFrame = CreateFrame(CurrentMat, FrameID, TimeSpan.FromMilliseconds(Timestamp));

                        CalcNextFrameProperties();
                        UpdateStatistics();
                    }
                    else
                    {
                        CurrentFrame = null;
                    }
                }
            }
        }
        catch
        {
            Close();
        }

        return CurrentFrame;
    }
    
    /// <summary>
    /// The frame time is an offset from DateTime.MinValue: 2000 ms gives MinValue plus 2 s.
    /// </summary>
    private static VideoFrame CreateFrame(
        Mat currentIplFrame, int frameID, TimeSpan timeStamp)
    {
        return new VideoFrame(
            FrameHelper.CreateRasterImageFromBGR24(
                currentIplFrame, RasterType.Gpu), null)
        {
            ID = frameID,
            Timestamp = DateTime.MinValue.Add(timeStamp)
        };
    }

    protected virtual void CalcNextFrameProperties()
    {
        // Also called while QueryFrame holds SyncRoot; the lock is reentrant, so this does not
        // block.
        lock (SyncRoot)
        {
            if (Capture is null) return;

            FrameID = Capture.PosFrames;
            // Milliseconds from the frame position and FPS, rounded and clamped at zero: frame 50
            // at 25 fps gives 2000.
            Timestamp = (long)Math.Max(Math.Round(1000.0 * FrameID / FPS), 0);
        }
    }

    /// <summary>
    /// Releases the capture and the last Mat and clears the current frame, so later queries find no
    /// capture.
    /// </summary>
    private void Close()
    {
        lock (SyncRoot)
        {
            Logger?.LogInformation("CaptureSource closed");

            if (Capture is not null)
            {
                Capture.Dispose();
                Capture = null;
            }

            if (CurrentMat is not null && !CurrentMat.IsDisposed && !CurrentMat.Empty()) CurrentMat.Release();

            CurrentMat = null;
            CurrentFrame = null;
        }
    }

    public override void Dispose()
    {
        Close();
    }

    #endregion
}
