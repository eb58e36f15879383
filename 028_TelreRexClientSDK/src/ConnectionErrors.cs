namespace TelreRex.Client.SDK;

/// <summary>
/// The connection errors of one server in its errors container: each Add puts one error in, Clear
/// takes back all of those that this holder put in.
/// </summary>
public class ConnectionErrors(ErrorsContainer internalContainer) : ErrorsHolderBase(internalContainer)
{
    private readonly object _sync = new();
    private readonly List<IErrorDescriptor> _errors = [];

    public void AddUnauthorizedAccessError() => Add(new UnauthorizedAccessErrorDescriptor());

    public void AddOperationCanceledError() => Add(new UnknownErrorDescriptor("The server did not answer in time"));

    public void AddPermissionError(string message) => Add(new PermissionErrorDescriptor(message));

    public void AddServerUnavailableError() => Add(new UnknownErrorDescriptor("The server is unavailable"));

    public void AddUnknownError(Exception exception) => Add(new UnknownErrorDescriptor(exception.Message));

    public void AddConnectionLimitError() => Add(new UnknownErrorDescriptor("The server's limit of connections is reached"));

    public void AddConnectedToSecondaryNetworkAdapterError(string primaryIP) =>
        Add(new UnknownErrorDescriptor($"Connected to a secondary network adapter; the server's primary address is {primaryIP}"));

    public void AddDuplicateConnectionError(IEnumerable<IServer> duplicates) =>
        Add(new UnknownErrorDescriptor($"The server is connected already: {string.Join(", ", duplicates.Select(x => x.Marker))}"));

    public void EnterpriseUnavailableUnavailableError(Marker marker) =>
        Add(new EnterpriseErrorDescriptor($"The enterprise server is unavailable; server {marker}"));

    public void EnterpriseAcquireApproveError(string error, Marker marker) =>
        Add(new EnterpriseErrorDescriptor($"The enterprise server refused access to server {marker}: {error}"));

    public void Clear()
    {
        IErrorDescriptor[] errors;
        lock (_sync)
        {
            errors = _errors.ToArray();
            _errors.Clear();
        }

        foreach (var error in errors)
            InternalContainer.RemoveError(error);
    }

    private void Add(IErrorDescriptor error)
    {
        lock (_sync)
            _errors.Add(error);
        AddError(error);
    }
}
