namespace TelreRex.Client.SDK;

/// <summary>
/// The errors a diagnostic holds after they changed.
/// </summary>
public sealed class DiagnosticArgs(IReadOnlyList<IErrorDescriptor> errors) : EventArgs
{
    public IReadOnlyList<IErrorDescriptor> Errors { get; } = errors;
}
