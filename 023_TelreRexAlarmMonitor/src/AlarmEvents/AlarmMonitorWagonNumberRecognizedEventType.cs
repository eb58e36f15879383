/*
 * Filters recognized wagon-number events by a serialized Number. An event is accepted only when
 * its number equals the setting, ignoring case, and an empty setting accepts all such events.
 */
namespace TelreRex.AlarmMonitor.AlarmEvents
{
    using System;
    using System.Runtime.Serialization;
    using static TelreRex.Client.Localization.Global;
    using TelreRex.Client.SDK;
    using TelreRex.Client.SDK.Events;
    using static TelreRex.AlarmMonitor.AlarmEvents.AlarmMonitorAnalyticsEventType;

    [DataContract(Namespace = "")]
    class AlarmMonitorWagonNumberRecognizedEventType : AlarmMonitorAnalyticsEventType<WagonNumberRecognizedEvent>
    {
        #region Data Members

        private string _number;

        #endregion

        #region Data Properties

        public override string Name => Language.EventImageTooltip_WagonNumberRecognized;

        #endregion

        #region Data Properties

        [DataMember(Name = "Number")]
        public string Number
        {
            get => _number;
            set => SetProperty(ref _number, value, nameof(Number));
        }

        #endregion

        #region Methods

        public override bool Matches(MarkerEvent markerEvent)
        {
            if (markerEvent is not WagonNumberRecognizedEvent recognizedEvent)
                return false;

            if (string.IsNullOrEmpty(Number))
                return true;

            // An event without a number cannot meet a non-empty filter.
            if (string.IsNullOrEmpty(recognizedEvent.Number))
                return false;

            // There is no wildcard mode here, unlike the car-number filter, so "12*" matches only
            // the literal text "12*"; the ordinal ignore-case comparison makes "AB12" equal
            // "ab12".
            return string.Equals(Number, recognizedEvent.Number, StringComparison.OrdinalIgnoreCase);
        }

        #endregion
    }
}
