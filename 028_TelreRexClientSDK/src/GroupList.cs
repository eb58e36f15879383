namespace TelreRex.Client.SDK;

/// <summary>
/// A group of persons on one analytics server (SourceServer).
/// </summary>
public class GroupList
{
    public string ID { get; set; }

    public string Name { get; set; }

    /// <summary>
    /// The colour as the server keeps it, 0xAARRGGBB.
    /// </summary>
    public uint Color { get; set; }

    public Marker SourceServer { get; set; }
}
