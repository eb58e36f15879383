/*
 * Line-crossing setting holding a line index and a serialized caption built from it; for example,
 * index 2 gives "Линия 2".
 */
using ConfigGUI.ViewModel.EditChannelModules;
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public class LineCrossedSettings : NotifyObject, IAnalyticsEventTriggerSettings
{
    [JsonProperty] public string Description { get; }
    
    public int Index { get; }
    
    public LineCrossedSettings(int index)
    {
        Index = index;
        Description = $"Линия {index}";
    }
}
