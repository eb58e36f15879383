using System;

namespace TelreRex.Analytics.SDK;

/// <summary>
/// The parking a channel's plates open and close. Enter and Exit may be null; ParkingID null is the
/// default parking.
/// </summary>
public class ParkingSettings
{
    public bool IsEnabled { get; set; }

    public Guid? ParkingID { get; set; }

    public ParkingEntrance Enter { get; set; }

    public ParkingEntrance Exit { get; set; }

    /// <summary>
    /// The exit direction is taken as the opposite of the enter direction.
    /// </summary>
    public bool UseRelatedDirections { get; set; }
}
