using System.Collections;

namespace TelreRex.Client.SDK;

/// <summary>
/// A disk warning of the server; Mask has a bit set for each disk it is about.
/// </summary>
public abstract class HddLogMessage : LogMessage
{
    public BitArray Mask { get; set; }
}
