/*
 * Holds the fixed settings for one ExportWriter: file name, watermark info, quality, the MJPEG
 * rate-limit switch and the rotation mode.
 */
using System;

namespace TelreRex.Export;

public class ExportWriterParameters
{
    public ExportWriterParameters(string fileName, WatermarkInfo watermarkInfo,
        float exportQuality, bool noLimitMjpegExport,
        TelreRex.Codec.Export.RotationMode rotationMode)
    {
        // A blank name or null watermark info fails construction; quality and rotation are stored
        // unchecked.
        if (string.IsNullOrWhiteSpace(fileName))
            throw new ArgumentException(nameof(fileName));
        
        FileName = fileName;
        WatermarkInfo = watermarkInfo ?? throw new ArgumentNullException(nameof(watermarkInfo));
        ExportQuality = exportQuality;
        NoLimitMjpegExport = noLimitMjpegExport;
        RotationMode = rotationMode;
    }

    public string FileName { get; }
    public float ExportQuality { get;  }
    public bool NoLimitMjpegExport { get; }
    public WatermarkInfo WatermarkInfo { get; }
    public TelreRex.Codec.Export.RotationMode RotationMode { get; }
}
