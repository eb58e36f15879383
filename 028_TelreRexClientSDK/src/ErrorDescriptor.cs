namespace TelreRex.Client.SDK;

/// <summary>
/// An error whose text is the same whatever it is shown on.
/// </summary>
public abstract class ErrorDescriptor(string message) : IErrorDescriptorWithMessage
{
    public string Message { get; } = message;

    public IErrorDescriptorWithMessage Of(IDiagnosticTarget target) => this;

    public IErrorDescriptorWithMessage Of<TDiagnosable>(IEnumerable<TDiagnosable> enumerable)
        where TDiagnosable : IDiagnosable => this;

    public override string ToString() => Message;
}
