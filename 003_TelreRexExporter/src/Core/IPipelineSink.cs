namespace TelreRex.Exporter.Core;

/// <summary>
/// The last stage of a pipeline: it reports how far the export has got, in percent, and the result
/// of the upload it completed.
/// </summary>
public interface IPipelineSink
{
    double Progress { get; }
    IUploadSessionResult? SessionResult { get; }
}
