namespace TelreRex.Client.SDK;

/// <summary>
/// The class counting conditions of a server.
/// </summary>
public class ServerConditionsResponse(IReadOnlyList<ClassCountingCondition> conditions)
{
    public IReadOnlyList<ClassCountingCondition> Conditions { get; } = conditions;
}
