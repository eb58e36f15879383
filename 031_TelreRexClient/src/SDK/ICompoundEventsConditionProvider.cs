namespace TelreRex.Client.SDK;

/// <summary>
/// The compound (gesture) conditions of every analytics server.
/// </summary>
public interface ICompoundEventsConditionProvider : IConditionProvider
{
}
