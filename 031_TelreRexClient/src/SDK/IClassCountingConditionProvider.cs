namespace TelreRex.Client.SDK;

/// <summary>
/// The class-counting conditions of every analytics server.
/// </summary>
public interface IClassCountingConditionProvider : IConditionProvider
{
}
