namespace TelreRex.Client.SDK;

/// <summary>
/// Settings of a detector that has nothing to draw.
/// </summary>
public class EmptyDetectorSettings : IDetectorSettings;
