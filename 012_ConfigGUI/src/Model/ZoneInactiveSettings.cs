/*
 * Concrete settings for the zone-inactive trigger; adds nothing to its base.
 */
namespace ConfigGUI.Model;

public class ZoneInactiveSettings : ZoneActivitySettings
{
    public ZoneInactiveSettings(int index) : base(index)
    {
    }
}
