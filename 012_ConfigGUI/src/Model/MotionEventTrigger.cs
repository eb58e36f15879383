/*
 * Motion-event trigger with a single class setting. The constructor creates that setting, makes it
 * the only available one, and then reads CurrentSetting back from AvailableSettings.
 */
using System.Linq;
using Config.GUI.Helpers.Wpf;
using ConfigGUI.ViewModel.EditChannelModules;
using Newtonsoft.Json;
using TelreRex.Analytics.SDK;


namespace ConfigGUI.Model;

public class MotionEventTrigger : AnalyticsEventTrigger
{
    [JsonProperty]
    public override EventTriggerType EventType => EventTriggerType.MotionEvent;
        
    public MotionEventTrigger(ObjectClassType classType)
    {
        CurrentSetting = new MotionTriggerSettings(classType);
        AvailableSettings.FillWith(new[] { CurrentSetting });
        CurrentSetting = AvailableSettings.FirstOrDefault();
    }
}
