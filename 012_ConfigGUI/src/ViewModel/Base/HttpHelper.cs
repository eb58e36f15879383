using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel.Base;

/// <summary>
/// The text shown for a failed request to the analytics server.
/// </summary>
public static class HttpHelper
{
    public static string RecognizeConnectError(Exception exception) => exception switch
    {
        NotAuthException => "Ошибка авторизации: неверный логин или пароль",
        HttpTimeoutException => "Сервер не ответил вовремя",
        ConnectFailureException => "Нет соединения с сервером",
        HttpApiException => "Ошибка обработки запроса на сервере",
        _ => "Ошибка соединения с сервером"
    };
}
