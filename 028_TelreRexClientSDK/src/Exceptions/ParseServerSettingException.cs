namespace TelreRex.Client.SDK.Exceptions;

/// <summary>
/// A setting that the server sent could not be read.
/// </summary>
public class ParseServerSettingException(Marker marker, string settingName)
    : Exception($"Не удалось прочитать настройку '{settingName}' сервера {marker}")
{
    public Marker Marker { get; } = marker;

    public string SettingName { get; } = settingName;
}
