using Newtonsoft.Json;

namespace ConfigGUI.Services;

/// <summary>
/// JSON of the settings file and of the channel snapshots. Members typed as interfaces (automation
/// triggers and actions) carry their concrete type, so that they load as what was saved.
/// </summary>
public static class SerializeService
{
    private static readonly JsonSerializerSettings Settings = new()
    {
        TypeNameHandling = TypeNameHandling.Auto,
        Formatting = Formatting.Indented
    };

    public static string Serialize<T>(T value) => JsonConvert.SerializeObject(value, typeof(T), Settings);

    public static T? Deserialize<T>(string json) => JsonConvert.DeserializeObject<T>(json, Settings);
}
