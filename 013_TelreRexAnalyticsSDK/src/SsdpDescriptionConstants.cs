namespace TelreRex.Analytics.SDK;

/// <summary>
/// Values for this server's SSDP device description. ServerDiscovery matches ModelName exactly, so
/// changing it hides servers that still report the old name.
/// </summary>
public class SsdpDescriptionConstants
{
    public const string ModelName = "Zentrix Analytics Server";
    public const string Manufacturer = "Torlarex+, LLC";
    public const string ManufacturerUrl = "http://zentrix.example";
    public const string ModelNumber = "1.0.0.0";
    public const string ModelDescription = "Video Analytics Server by Zentrix";
    public const string ModelUrl = "http://zentrix.example/products";
    /// <summary>
    /// Discovery keeps only description URLs that contain "telrerex", and this path satisfies that.
    /// </summary>
    public const string DescriptionLocationPostfix = "/discovery/telrerex.xml";
    public const string PresentationUri = "/swagger";
    public const int DeviceVersion = 1;
}
