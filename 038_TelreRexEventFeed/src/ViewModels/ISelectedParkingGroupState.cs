namespace TelreRex.EventFeed.ViewModels
{
    /// <summary>
    /// Which parkings the parking search has ticked: none, one, several or the default.
    /// </summary>
    public interface ISelectedParkingGroupState
    {
    }
}
