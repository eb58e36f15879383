namespace TelreRex.Analytics.Core.Services;

/// <summary>
/// The operating system (whichever it is).
/// </summary>
public class WindowsInfo
{
    public string Caption { get; set; }
    public string Version { get; set; }
    public string VersionCore { get; set; }
    public string Architecture { get; set; }
    public string ProcessArchitecture { get; set; }
}
