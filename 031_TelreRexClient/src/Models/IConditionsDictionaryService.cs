using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

/// <summary>
/// The class-counting conditions of the analytics servers, cached (ConditionsDictionaryService).
/// </summary>
public interface IConditionsDictionaryService
{
    IConditionsService ConditionsService { get; }

    Task<ClassCountingCondition> GetConditionAsync(string conditionId, Marker serverMarker);
}
