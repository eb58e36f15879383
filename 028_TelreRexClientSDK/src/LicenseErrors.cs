namespace TelreRex.Client.SDK;

/// <summary>
/// What the server's licence does not allow, as an error in the server's container; Clear takes it
/// back.
/// </summary>
public class LicenseErrors(ErrorsContainer internalContainer) : ErrorsHolderBase(internalContainer)
{
    private IErrorDescriptor _error;

    public void Clear() => RemoveError(ref _error);

    /// <summary>
    /// The licence faults become these (one error that holds them all); none takes the error back.
    /// </summary>
    public void SetErrors(IReadOnlyList<string> messages)
    {
        RemoveError(ref _error);
        if (messages.Count > 0)
            _error = AddError(new ServerLicenseErrorDescriptor(messages));
    }
}
