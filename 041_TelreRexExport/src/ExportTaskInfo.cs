/*
 * Settings for one export. ExportTaskProvider validates them and picks a task type from them, and
 * ExportTask reads the path and time range.
 */
using System;
using TelreRex.Codec.Export;

namespace TelreRex.Export;

public sealed class ExportTaskInfo
{
    public string FilePath { get; set; }
    public string FileName { get; set; }
    /// <summary>
    /// Kept nullable so that ValidateInfo can report a missing time, while the ExportTask
    /// constructor throws.
    /// </summary>
    public DateTime? StartTime { get; set; }
    public DateTime? EndTime { get; set; }
    public RotationMode RotationMode { get; set; }
    public bool NoLimitMjpegExport { get; set; }
    public bool ExportPngArchive { get; set; }
    /// <summary>
    /// Starts at 1.0 unless a caller sets it.
    /// </summary>
    public float ExportQuality { get; set; } = 1.0f;
}
