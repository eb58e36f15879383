/*
 * Pairs a reaction's typed id with a name.
 */
namespace TelreRex.Enterprise.Domain.Shared.EventsHandling;

public sealed record ReactionIdentity(
    ReactionId Id,
    string Name);
