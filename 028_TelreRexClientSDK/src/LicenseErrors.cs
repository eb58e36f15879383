namespace TelreRex.Client.SDK;

/// <summary>
/// The licence errors of one server in its errors container: one ServerLicenseErrorDescriptor that
/// holds the licence faults as the server last told them, or none.
/// </summary>
public class LicenseErrors(ErrorsContainer internalContainer) : ErrorsHolderBase(internalContainer)
{
    private readonly object _sync = new();
    private IErrorDescriptor _error;

    /// <summary>
    /// The faults become these; no faults take the error out.
    /// </summary>
    public void SetErrors(IReadOnlyList<string> messages)
    {
        lock (_sync)
        {
            RemoveError(ref _error);
            if (messages.Count > 0)
                _error = AddError(new ServerLicenseErrorDescriptor(messages));
        }
    }

    public void Clear()
    {
        lock (_sync)
            RemoveError(ref _error);
    }
}
