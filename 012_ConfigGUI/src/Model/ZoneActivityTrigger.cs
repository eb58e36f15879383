/*
 * Zone triggers choose their current setting from the available ones by zone index; if none
 * matches, the default is assigned.
 */
using System.Linq;

namespace ConfigGUI.Model;

public abstract class ZoneActivityTrigger : AnalyticsEventTrigger
{
    public void SetIndex(int index)
    {
        CurrentSetting = AvailableSettings.FirstOrDefault(x => x.Index == index);
    }
}
