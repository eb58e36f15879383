using TelreRex.Utils;

namespace TelreRex;

/// <summary>
/// One counter belongs to each analytics channel. Every setter is private, so outside code can only
/// read these values and listen for their change notifications.
/// </summary>
public class TelreRexPeopleCounter : NotifyObject
{
    public TelreRexPeopleCounter()
    {
    }

    private bool _isReset;
    private bool _isInvertedDirection;
    private int _totalDown;
    private int _totalUp;

    /// <summary>
    /// If this field is <strong><c>true</c></strong> then counters are reset at midnight.
    /// </summary>
    [ServerSetting("reset")]
    public bool IsReset
    {
        get => _isReset; private set => SetProperty(ref _isReset, value);
    }

    /// <summary>
    /// If this field is <strong><c>true</c></strong> then incoming and outgoing count direction changed.
    /// </summary>
    [ServerSetting("direction")]
    public bool IsInvertedDirection
    {
        get => _isInvertedDirection; private set => SetProperty(ref _isInvertedDirection, value);
    }

    /// <summary>
    /// The total number of incomings.
    /// </summary>
    [ServerSetting("total_up")]
    public int TotalUp
    {
        // The field order differs from the property order, but each property reads and writes only
        // its own field.
        get => _totalUp; private set => SetProperty(ref _totalUp, value);
    }

    /// <summary>
    /// The total number of outgoings.
    /// </summary>
    [ServerSetting("total_down")]
    public int TotalDown
    {
        get => _totalDown; private set => SetProperty(ref _totalDown, value);
    }
}
