/*
 * Alarm condition that passes its expression and channels to the base and keeps the car groups it
 * applies to; the groups are stored as given.
 */
namespace TelreRex.Analytics.Core
{
    public class LicensePlateCondition : AlarmCondition
    {
        public LicensePlateCondition(Guid id, string name, string description, string expression,
            IReadOnlyList<CarGroup> groups, IReadOnlyList<ChannelsGroup> channels) :
            base(id, name, description, expression, channels)
        {
            Groups = groups;
        }

        public IReadOnlyList<CarGroup> Groups { get; }
    }
}
