namespace TelreRex.Client.SDK.Exceptions;

/// <summary>
/// The connection reached the server through its second network adapter; PrimaryIP is the address
/// of its first.
/// </summary>
public class ConnectedToSecondaryNetworkAdapterException(string primaryIP)
    : Exception($"Подключение к серверу через второй сетевой адаптер, основной адрес {primaryIP}")
{
    public string PrimaryIP { get; } = primaryIP;
}
