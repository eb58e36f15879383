/*
 * A named, described group of channels, adding nothing to the base field.
 */
using TelreRex.Client.SDK.Events;

namespace TelreRex.Client.SDK;

public class ChannelsGroup : InformationField
{
    public ChannelsGroup(string id, string name, string description) : base(id, name, description)
    {
    }
}
