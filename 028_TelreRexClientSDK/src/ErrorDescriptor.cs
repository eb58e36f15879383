namespace TelreRex.Client.SDK;

/// <summary>
/// An error with a fixed text, the same for whatever target shows it.
/// </summary>
public sealed class ErrorDescriptor(string message) : IErrorDescriptorWithMessage
{
    public string Message { get; } = message ?? string.Empty;

    public IErrorDescriptorWithMessage Of(IDiagnosticTarget target) => this;

    public IErrorDescriptorWithMessage Of<TDiagnosable>(IEnumerable<TDiagnosable> enumerable) where TDiagnosable : IDiagnosable => this;

    public override string ToString() => Message;
}
