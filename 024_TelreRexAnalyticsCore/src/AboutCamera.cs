namespace TelreRex.Analytics.Core;

/// <summary>
/// What a camera's /API/about answers: its firmware version ("1.4.0 beta").
/// </summary>
public class AboutCamera
{
    public string Version { get; set; }
}
