namespace TelreRex.Exporter.Core;

/// <summary>
/// An export that failed; the root cause comes first in Errors.
/// </summary>
public sealed class PipelineException(IReadOnlyList<PipelineError> errors)
    : Exception(errors.Count > 0 ? errors[0].Message : "Pipeline failed")
{
    public IReadOnlyList<PipelineError> Errors { get; } = errors;
}
