namespace TelreRex.Exporter.Core;

/// <summary>
/// The results of several upload sessions of one export, in the order they were completed.
/// </summary>
public sealed record CompositeUploadSessionResult(IReadOnlyList<IUploadSessionResult> Results) : IUploadSessionResult;
