namespace TelreRex.Exporter.Core;

/// <summary>
/// A failure that a block reports under its own name, e.g. while connecting before the pipeline runs.
/// </summary>
public sealed class PipelineBlockException(string blockName, Exception innerException)
    : Exception(innerException.Message, innerException)
{
    public string BlockName { get; } = blockName;
}
