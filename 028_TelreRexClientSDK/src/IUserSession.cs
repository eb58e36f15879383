namespace TelreRex.Client.SDK;

/// <summary>
/// Dispose to detach from the session's logout events.
/// </summary>
public interface IUserSession : IDisposable {
    /// <summary>
    /// Сообщили что кто-то хочет выйти. Параметр для установки запрета выхода
    /// </summary>
    event Action<RequestEndSessionArgs> BeforeLogout;
    /// <summary>
    /// Сообщает, что выход произошел. Независимо отменен был или нет
    /// </summary>
    event Action AfterLogout;
}
