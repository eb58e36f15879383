namespace TelreRex.Client.SDK;

/// <summary>
/// The errors of a server's connection in the server's container, one method for each way that
/// connecting fails; Clear takes back these errors and no others.
/// </summary>
public class ConnectionErrors(ErrorsContainer internalContainer) : ErrorsHolderBase(internalContainer)
{
    private readonly List<IErrorDescriptor> _errors = new();

    public void Clear()
    {
        lock (_errors)
        {
            foreach (var error in _errors)
                InternalContainer.RemoveError(error);
            _errors.Clear();
        }
    }

    public void AddOperationCanceledError() => Add(new UnknownErrorDescriptor("Сервер не ответил"));

    public void AddUnauthorizedAccessError() => Add(new UnauthorizedAccessErrorDescriptor("Неверный логин или пароль"));

    public void AddServerUnavailableError() => Add(new UnknownErrorDescriptor("Сервер недоступен"));

    public void AddConnectionLimitError() => Add(new UnknownErrorDescriptor("Превышено число подключений к серверу"));

    public void AddConnectedToSecondaryNetworkAdapterError(string primaryIP) =>
        Add(new UnknownErrorDescriptor($"Подключение через второй сетевой адаптер, основной адрес сервера {primaryIP}"));

    public void AddPermissionError(string message) => Add(new PermissionErrorDescriptor(message));

    public void AddUnknownError(Exception exception) => Add(new UnknownErrorDescriptor(exception.Message));

    public void AddDuplicateConnectionError(IEnumerable<IServer> servers) =>
        Add(new UnknownErrorDescriptor("Сервер уже подключён: " + string.Join(", ", servers.Select(server => server.Marker))));

    public void EnterpriseUnavailableUnavailableError(Marker marker) =>
        Add(new EnterpriseErrorDescriptor($"Корпоративный сервер недоступен, сервер {marker} не подключён"));

    public void EnterpriseAcquireApproveError(string error, Marker marker) =>
        Add(new EnterpriseErrorDescriptor($"Корпоративный сервер не разрешил подключение к {marker}: {error}"));

    private void Add(IErrorDescriptor error)
    {
        lock (_errors)
            _errors.Add(AddError(error));
    }
}
