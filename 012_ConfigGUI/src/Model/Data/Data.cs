using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace ConfigGUI.Model.Data;

/// <summary>
/// The settings file: the analytics servers of the list. The active server is the one marked
/// IsActive, the one the user connected to last.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public sealed class Data
{
    [JsonProperty]
    public ObservableCollection<AnalyticsServer> Servers { get; set; } = [];

    public AnalyticsServer? ActiveServer
    {
        get => Servers.FirstOrDefault(server => server.IsActive);
        set
        {
            foreach (var server in Servers)
                server.IsActive = ReferenceEquals(server, value);
        }
    }
}
