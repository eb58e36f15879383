/*
 * Pairs a config group identifier with a name, compared by value.
 */
namespace TelreRex.Enterprise.Domain.Shared.EventsHandling;

public sealed record ConfigGroupIdentity(ConfigGroupId Id, string Name);
