using Microsoft.Win32.SafeHandles;
using TelreRex.Codec.Interop;

namespace TelreRex.Codec.Export;

/// <summary>
/// Owns one native export context, the file of one clip. Initialize opens the file; video, audio
/// (16-bit mono) and subtitles are then pushed with their times from the start of the clip, and
/// CloseExport finishes the file. A native error becomes an ExportException.
/// </summary>
public sealed class ExportContext : SafeHandleZeroOrMinusOneIsInvalid
{
    /// <summary>
    /// Kept referenced for as long as native code may call it.
    /// </summary>
    private PacketReceivedCallback _callback;

    public ExportType ExportType { get; }

    public string FileName { get; }

    public float ExportQuality { get; }

    public bool IsOpen { get; private set; }

    public int AudioSampleRate { get; private set; }

    public int AudioBitDepth => 16;

    public ExportContext(ExportType exportType, string fileName, float exportQuality) : base(true)
    {
        ExportType = exportType;
        FileName = fileName;
        ExportQuality = exportQuality;
        SetHandle(NativeMethods.Export_CreateContext());
    }

    /// <summary>
    /// The callback sees each packet just before it is written.
    /// </summary>
    public void SetCallback(PacketReceivedCallback callback)
    {
        _callback = callback;
        NativeMethods.Export_SetPacketRecievedCallback(handle, callback);
    }

    public void Initialize(CodecType codecType, FrameParams frameParams, AudioParams audioParams,
        WatermarkParams watermarkParams, RotationMode rotationMode)
    {
        var parameters = new ExportParameters
        {
            InputCodecType = codecType,
            ExportType = ExportType,
            FileName = FileName,
            ExportQuality = ExportQuality,
            DoExportAudio = audioParams.DoExportAudio,
            AudioSampleRate = audioParams.AudioSampleRate,
            FrameRate = frameParams.FrameRate,
            NeedWatermark = watermarkParams.NeedWatermark,
            VideoWidth = frameParams.FrameWidth,
            VideoHeight = frameParams.FrameHeight,
            RotationMode = rotationMode
        };
        var watermark = watermarkParams.WatermarkData ?? Array.Empty<byte>();
        var info = new WatermarkInfo { Size = watermark.Length, Linesize = watermarkParams.WatermarkLineSize };

        ThrowIfError(NativeMethods.Export_OpenWithParameters(handle, ref parameters, watermark, ref info));
        AudioSampleRate = audioParams.AudioSampleRate;
        IsOpen = true;
    }

    /// <summary>
    /// A timestamp watermark is drawn only where the video is re-encoded (AVI).
    /// </summary>
    public void PushVideo(IntPtr data, int size, TimeSpan timestamp, bool isKeyFrame,
        TimestampWatermarkParams timestampParams)
    {
        if (timestampParams is { NeedWatermark: true })
        {
            var stamp = timestampParams.WatermarkData;
            var info = new WatermarkInfo { Size = stamp.Length, Linesize = timestampParams.WatermarkLineSize };
            ThrowIfError(NativeMethods.Export_PushVideoWithTimestamp(handle, data, size, timestamp.Ticks,
                isKeyFrame, stamp, ref info));
        }
        else
        {
            ThrowIfError(NativeMethods.Export_PushVideo(handle, data, size, timestamp.Ticks, isKeyFrame));
        }
    }

    public unsafe void PushAudio(byte[] data, TimeSpan timestamp)
    {
        fixed (byte* pointer = data)
        {
            ThrowIfError(NativeMethods.Export_PushAudio(handle, (IntPtr)pointer, data.Length, timestamp.Ticks));
        }
    }

    public void PushSubtitle(string text, int size, TimeSpan timestamp, TimeSpan duration)
    {
        ThrowIfError(NativeMethods.Export_PushSubtitle(handle, text, size, timestamp.Ticks, duration.Ticks));
    }

    public void CloseExport()
    {
        IsOpen = false;
        ThrowIfError(NativeMethods.Export_Finalize(handle));
    }

    private static void ThrowIfError(ExportError error)
    {
        if (error != ExportError.Success)
            throw new ExportException(error);
    }

    protected override bool ReleaseHandle()
    {
        NativeMethods.Export_DeleteContext(handle);
        return true;
    }
}
