using FFmpeg.AutoGen;

namespace TelreRex.Exporter.Codec;

/// <summary>
/// The GPUs that video encoding may use: NVIDIA (CUDA, NVENC) and Intel (Quick Sync). A device is
/// opened the first time an encoder asks for it and kept open for later exports, since opening a
/// driver is slow; Cleanup closes them all. A device that does not open is remembered as absent
/// until the next Cleanup.
/// </summary>
public static unsafe class HardwareDeviceManager
{
    private static readonly Lock SyncRoot = new();
    private static readonly Dictionary<AVHWDeviceType, nint> Devices = new();

    public static bool UseNvidia { get; set; } = true;

    public static bool UseIntel { get; set; } = true;

    /// <summary>
    /// The hardware encoders for the codec that are switched on and whose device opens, best first.
    /// </summary>
    public static IEnumerable<string> GetEncoderNames(AVCodecID codecId)
    {
        var prefix = codecId == AVCodecID.AV_CODEC_ID_HEVC ? "hevc" : "h264";
        if (UseNvidia && IsAvailable(AVHWDeviceType.AV_HWDEVICE_TYPE_CUDA))
        {
            yield return prefix + "_nvenc";
        }

        if (UseIntel && IsAvailable(AVHWDeviceType.AV_HWDEVICE_TYPE_QSV))
        {
            yield return prefix + "_qsv";
        }
    }

    private static bool IsAvailable(AVHWDeviceType type)
    {
        using (SyncRoot.EnterScope())
        {
            if (!Devices.TryGetValue(type, out var device))
            {
                AVBufferRef* context = null;
                device = ffmpeg.av_hwdevice_ctx_create(&context, type, null, null, 0) >= 0 ? (nint)context : 0;
                Devices[type] = device;
            }

            return device != 0;
        }
    }

    public static void Cleanup()
    {
        using (SyncRoot.EnterScope())
        {
            foreach (var device in Devices.Values.Where(d => d != 0))
            {
                var context = (AVBufferRef*)device;
                ffmpeg.av_buffer_unref(&context);
            }

            Devices.Clear();
        }
    }
}
