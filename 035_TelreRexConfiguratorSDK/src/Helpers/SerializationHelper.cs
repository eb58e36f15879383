using Newtonsoft.Json;

namespace TelreRex.Configurator.SDK.Helpers;

/// <summary>
/// JSON of the session file. An object whose type differs from the one asked for (a Session for
/// ISession) carries its type name, so it reads back as the type it was written from.
/// </summary>
public static class SerializationHelper
{
    private static readonly JsonSerializerSettings Settings = new()
    {
        TypeNameHandling = TypeNameHandling.Auto,
        Formatting = Formatting.Indented,
    };

    public static string SerializeJson<T>(T value) => JsonConvert.SerializeObject(value, typeof(T), Settings);

    public static T DeserializeJson<T>(string content) => JsonConvert.DeserializeObject<T>(content, Settings);
}
