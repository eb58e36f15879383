namespace TelreRex.Client.SDK;

/// <summary>
/// Bytes kept in a settings section (an image, a file); the settings storage keeps them apart from
/// the section's XML, each content once.
/// </summary>
public class BinaryData
{
    public byte[] Bytes { get; set; } = [];
}
