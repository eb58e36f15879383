namespace TelreRex.Analytics.Core;

/// <summary>
/// What a processor asks of its pipeline after it is initialized.
/// </summary>
[System.Flags]
public enum ProcessorRequirements
{
    None = 0,
}
