using System.Runtime.InteropServices;
using TelreRex.Codec.Interop;

namespace TelreRex.Codec.Export;

/// <summary>
/// Values are degrees, so casting to int gives the angle directly.
/// </summary>
public enum RotationMode
{
    Rotate0 = 0,
    Rotate90 = 90,
    Rotate180 = 180,
    Rotate270 = 270
}

public enum ExportType
{
    Unknown = 0,
    Mpegts = 1,
    MpegtsMuted = 2,
    MKV = 3,
    AVI = 4,

    ExportToMKV = MKV,
    ExportToAvi = AVI
}

[StructLayout(LayoutKind.Sequential)]
public struct WatermarkInfo
{
    public int Size;
    public int Linesize;
}

/// <summary>
/// Marshaled in field order; FileName goes across as a pointer to a null-terminated UTF-8 string.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
public struct ExportParameters
{
    public CodecType InputCodecType;
    public ExportType ExportType;

    [MarshalAs(UnmanagedType.LPUTF8Str)] public string FileName;

    public float ExportQuality;

    // audio parameters
    public bool DoExportAudio;
    public int AudioSampleRate;

    // video parameters
    public double FrameRate;
    public bool NeedWatermark;
    public int VideoWidth;
    public int VideoHeight;
    public RotationMode RotationMode;
}
