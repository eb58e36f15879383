/*
 * Abstract base for the recognition trigger settings: a change-notifying object with a Description
 * label that JSON serialization skips.
 */
using Newtonsoft.Json;

namespace ConfigGUI.Model;

public abstract class RecognitionSetting : ViewModel.EditChannelModules.NotifyObject, IAnalyticsEventTriggerSettings
{
    [JsonIgnore]
    public abstract string Description { get; set; }
    public int Index { get; }
}
