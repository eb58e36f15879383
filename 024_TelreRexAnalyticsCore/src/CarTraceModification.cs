/*
 * Pairs an old and a new LicensePlateAppearance with the ParkingModificationInfo that goes with
 * them; all three are set once in a constructor and none may be null.
 */
using System;

namespace TelreRex.Analytics.Core;

public class CarTraceModification
{
    public CarTraceModification(LicensePlateAppearance oldValue, LicensePlateAppearance newValue,
        ParkingModificationInfo parkingModificationInfo)
    {
        OldValue = oldValue ?? throw new ArgumentNullException(nameof(oldValue));
        NewValue = newValue ?? throw new ArgumentNullException(nameof(newValue));
        ParkingModificationInfo =
            parkingModificationInfo ?? throw new ArgumentNullException(nameof(parkingModificationInfo));
    }

    /// <summary>
    /// Uses the one trace as both OldValue and NewValue; the null check runs here so that the
    /// exception names trace.
    /// </summary>
    public CarTraceModification(LicensePlateAppearance trace, ParkingModificationInfo parkingModificationInfo) : 
        this(trace ?? throw new ArgumentNullException(nameof(trace)), 
            trace , parkingModificationInfo)
    {
        
    }

    public LicensePlateAppearance OldValue { get; }

    public LicensePlateAppearance NewValue { get; }

    public ParkingModificationInfo ParkingModificationInfo { get; }
}
