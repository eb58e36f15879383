/*
 * Four classes implement ISelectedParkingGroupState as separate states: no groups, one group held
 * as a ParkingGroup, a default state carrying no data, and many groups held only as a count.
 */
using TelreRex.Client.SDK;

namespace TelreRex.EventFeed.ViewModels
{
    public class NoSelectedGroups : ISelectedParkingGroupState
    {
        public NoSelectedGroups()
        {
        }
    }

    public class SingleSelectedGroup : ISelectedParkingGroupState
    {
        public ParkingGroup Group { get; }

        public SingleSelectedGroup(ParkingGroup group)
        {
            Group = group;
        }
    }

    public class DefaultSelectedGroup : ISelectedParkingGroupState
    {
        public DefaultSelectedGroup()
        {
        }
    }

    public class ManySelectedGroups : ISelectedParkingGroupState
    {
        /// <summary>
        /// Only the number of groups is kept here, not the groups themselves.
        /// </summary>
        public int Count { get; }

        public ManySelectedGroups(int count)
        {
            Count = count;
        }
    }
}
