/*
 * Concrete settings for the zone-active trigger; adds nothing to its base.
 */
namespace ConfigGUI.Model;

public class ZoneActiveSettings : ZoneActivitySettings
{
    public ZoneActiveSettings(int index) : base(index)
    {
    }
}
