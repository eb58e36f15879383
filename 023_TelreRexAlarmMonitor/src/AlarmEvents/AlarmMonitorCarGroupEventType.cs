/*
 * Limits recognized car-number events to one chosen car group, comparing the serialized Group's ID
 * against the group IDs each event carries.
 */
namespace TelreRex.AlarmMonitor.AlarmEvents
{
    using static TelreRex.Client.Localization.Global;
    using TelreRex.Client.SDK;
    using TelreRex.Client.SDK.Events;
    using System.Runtime.Serialization;
    using System.Linq;

    [DataContract(Namespace = "")]
    class AlarmMonitorCarGroupEventType : AlarmMonitorAnalyticsEventType<CarNumberRecognizedEvent>
    {
        #region Data Members

        private CarGroup _group;

        #endregion

        #region DataProperties

        public override string Name => Language.EventImageTooltip_CarNumberGroup;

        #endregion

        #region Data Properties

        [DataMember(Name = "Group")]
        public CarGroup Group
        {
            get => _group;
            set => SetProperty(ref _group, value, nameof(Group));
        }

        #endregion

        #region Methods

        public override bool Matches(MarkerEvent markerEvent)
        {
            if (markerEvent is not CarNumberRecognizedEvent recognizedEvent)
                return false;

            // A missing group, or a group without an ID, leaves the filter open, so every
            // recognized car-number event matches.
            if (Group?.ID == null)
                return true;

            // Example: a Group.ID of X against event groups {Y, X} matches, while an event with no
            // groups never matches.
            return recognizedEvent.Groups.Any(x => x == Group.ID);
        }

        #endregion
    }
}
