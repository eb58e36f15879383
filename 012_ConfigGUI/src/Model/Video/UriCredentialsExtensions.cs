namespace ConfigGUI.Model.Video;

/// <summary>
/// A source URI's user name and password in the form the controllers and source editors call;
/// the analytics core's UriExtensions reads them (empty strings when the URI has none).
/// </summary>
public static class UriCredentialsExtensions
{
    public static void GetUsernamePassword(this Uri uri, out string username, out string password) =>
        (username, password) = TelreRex.Analytics.Core.UriExtensions.GetUsernamePassword(uri);

    public static string GetUsername(this Uri uri) => TelreRex.Analytics.Core.UriExtensions.GetUsername(uri);

    public static string GetPassword(this Uri uri) => TelreRex.Analytics.Core.UriExtensions.GetPassword(uri);
}
