/*
 * Names and describes an alarm condition, adding nothing to the base field.
 */
namespace TelreRex.Client.SDK;

public class AlarmConditionDescription : InformationField
{
    public AlarmConditionDescription(string id, string name, string description) : base(id, name, description)
    {
    }
}
