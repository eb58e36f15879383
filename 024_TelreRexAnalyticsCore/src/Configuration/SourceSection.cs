namespace TelreRex.Analytics.Core.Configuration;

/// <summary>
/// The source of a channel: its URI (the scheme picks the video source by name) and, for a
/// virtual test, the test that plays in its place.
/// </summary>
public class SourceSection
{
    public string Uri { get; set; }

    public VirtualTestConfigSection VirtualTest { get; set; }

    public VideoSourcePreferences Preferences { get; set; }
}
