namespace TelreRex.Client.SDK;

/// <summary>
/// What an archive player asked the server for: the channels with what it played of each, the
/// time span, whether it was an export and what else it searched.
/// </summary>
public class PlayerReportArgs
{
    public IReadOnlyDictionary<Marker, PlayerFilter> Channels { get; set; } = new Dictionary<Marker, PlayerFilter>();

    public DateTime RangeMin { get; set; }

    public DateTime RangeMax { get; set; }

    public bool IsExport { get; set; }

    public PlayerMiscMask MiscMask { get; set; }
}
