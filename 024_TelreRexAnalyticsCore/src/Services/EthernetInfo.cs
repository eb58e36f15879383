namespace TelreRex.Analytics.Core.Services;

public class EthernetInfo
{
    public string Name { get; set; }
    public string Ip { get; set; }
    public string Mask { get; set; }
    public string Gateway { get; set; }
    public string Speed { get; set; }
    public long SpeedValue { get; set; }
    public string Type { get; set; }
}
