namespace TelreRex.Integrations.PercoWeb.Models;

/// <summary>
/// The state of the copy of persons into the analytics system; each state is a record of its own.
/// </summary>
public abstract record SynchronizationState;
