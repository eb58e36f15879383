namespace TelreRex.Client.SDK;

/// <summary>
/// An error whose text does not depend on where it is shown: every target gets the same message.
/// </summary>
public abstract class MessageErrorDescriptor(string message) : IErrorDescriptorWithMessage
{
    public string Message { get; } = message;

    public IErrorDescriptorWithMessage Of(IDiagnosticTarget target) => this;

    public IErrorDescriptorWithMessage Of<TDiagnosable>(IEnumerable<TDiagnosable> enumerable) where TDiagnosable : IDiagnosable => this;

    public override string ToString() => Message;
}
