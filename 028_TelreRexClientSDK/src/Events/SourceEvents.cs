namespace TelreRex.Client.SDK.Events;

// The events of a channel, of a pin and of the Orion security system, each raised by its source.

/// <summary>
/// The camera's signal was lost.
/// </summary>
public class ChannelLostSignal(Marker source) : ChannelSystemEvent(source);

/// <summary>
/// The camera's signal came back.
/// </summary>
public class ChannelRestoreSignal(Marker source) : ChannelSystemEvent(source);

/// <summary>
/// The camera raised an alarm.
/// </summary>
public class ChannelAlarm(Marker source) : ChannelSystemEvent(source);

/// <summary>
/// The Orion system asks to show the camera.
/// </summary>
public class ShowCameraOrionEvent(Marker source) : OrionEvent(source);

public class PinConnectedEvent(Marker source) : PinEvent(source);

public class PinDisconnectedEvent(Marker source) : PinEvent(source);
