namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// The display settings of a cell without a channel: kept by the cell alone.
    /// </summary>
    public class VideoCellStubDisplaySettings : VideoCellDisplaySettings
    {
    }
}
