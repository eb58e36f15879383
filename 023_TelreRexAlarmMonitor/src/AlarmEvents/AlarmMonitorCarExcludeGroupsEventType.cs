/*
 * Filters recognized car-number events by excluding a chosen set of car groups. An event matches
 * only when none of its group IDs is among the IDs of the serialized Groups list. Replacing the
 * list goes through SetProperty, and Matches reads it on every call.
 */
namespace TelreRex.AlarmMonitor.AlarmEvents
{
    using static TelreRex.Client.Localization.Global;
    using TelreRex.Client.SDK;
    using TelreRex.Client.SDK.Events;
    using System.Runtime.Serialization;
    using System.Collections.ObjectModel;
    using System.Linq;

    [DataContract(Namespace = "")]
    class AlarmMonitorCarExcludeGroupsEventType : AlarmMonitorAnalyticsEventType<CarNumberRecognizedEvent>
    {
        #region Data Members

        private ObservableCollection<CarGroup> _groups;

        #endregion

        #region DataProperties

        public override string Name => Language.EventImageTooltip_CarNumberExcludeGroups;

        #endregion

        #region Data Properties

        [DataMember(Name = "Groups")]
        public ObservableCollection<CarGroup> Groups
        {
            get => _groups;
            set => SetProperty(ref _groups, value, nameof(Groups));
        }

        #endregion

        #region Methods

        public override bool Matches(MarkerEvent markerEvent)
        {
            if (markerEvent is not CarNumberRecognizedEvent recognizedEvent)
                return false;

            if (Groups == null)
                return true;

            if (Groups.Count == 0)
                return true;

            var eventGroups = recognizedEvent.Groups;

            // An event that carries no groups is rejected here, even though it shares no group
            // with the exclusion list.
            if (eventGroups.Count == 0)
                return false;

            // Example: excluded IDs {A, B} and event groups {C} give an empty intersection, so the
            // result is true; event groups {B, C} intersect in {B}, so the result is false.
            return Groups.Select(x => x.ID).Intersect(eventGroups).Any() == false;
        }

        #endregion
    }
}
