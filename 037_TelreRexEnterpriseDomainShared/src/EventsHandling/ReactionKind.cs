namespace TelreRex.Enterprise.Domain.Shared.EventsHandling;

/// <summary>
///     Reaction shown by a gesture; the values are those the analytics server sends
/// </summary>
[Flags]
public enum ReactionKind
{
    NoReaction = 0x00,
    Note = 0x01,
    Alarm = 0x02,
    Help = 0x04,
    Medical = 0x08,
    SOS = 0x10,
    Danger = 0x20,
    Trouble = 0x40,
    Fire = 0x80
}
