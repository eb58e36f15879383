namespace TelreRex.Client.SDK;

/// <summary>
/// What the server's licence does not allow, as an error in the server's container; Clear takes it
/// back.
/// </summary>
public class LicenseErrors(ErrorsContainer internalContainer) : ErrorsHolderBase(internalContainer)
{
    private IErrorDescriptor _error;

    public void Clear() => RemoveError(ref _error);
}
