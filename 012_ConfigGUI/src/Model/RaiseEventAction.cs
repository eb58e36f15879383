/*
 * An automation action that raises an event, saved to JSON as its ID and Name.
 */
using ConfigGUI.ViewModel.EditChannelModules;
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class RaiseEventAction : NotifyObject, IAutomationAction
{
    [JsonProperty]
    public int ID { get; set; }

    [JsonProperty]
    public string Name { get; set; }

    [JsonIgnore]
    public int Access { get; set; } = 0;

    /// <summary>
    /// Equal only to another RaiseEventAction with the same ID and Name; Access is ignored.
    /// </summary>
    public bool IsTheSame(IAutomationAction other)
    {
        if (other is RaiseEventAction raiseEventAction)
        {
            return raiseEventAction.ID == ID && raiseEventAction.Name == Name;
        }
        return false;
    }
}
