namespace TelreRex.Analytics.Core;

/// <summary>
/// Base of the licensed options of a detector (age, gender, tracking, ...): the type names the option.
/// </summary>
public abstract class DetectorOptionSettings
{
}
