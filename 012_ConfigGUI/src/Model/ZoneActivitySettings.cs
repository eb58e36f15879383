/*
 * Shared base for zone trigger settings. It stores the zone index and builds a display label from
 * it, so index 3 gives "Зона 3".
 */
using ConfigGUI.ViewModel.EditChannelModules;

namespace ConfigGUI.Model;

public abstract class ZoneActivitySettings : NotifyObject, IAnalyticsEventTriggerSettings
{
    public string Description { get; }
    public int Index { get; }
    
    protected ZoneActivitySettings(int index)
    {
        Index = index;
        Description = $"Зона {index}";
    }
}
