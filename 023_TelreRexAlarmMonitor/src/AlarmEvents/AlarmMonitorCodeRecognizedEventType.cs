/*
 * Filters recognized code events by the serialized Text setting. The whole event text must equal
 * the setting under an invariant-culture, case-insensitive comparison, and an empty setting
 * accepts every such event.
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
    class AlarmMonitorCodeRecognizedEventType : AlarmMonitorAnalyticsEventType<CodeRecognizedEvent>
    {
        #region Data Members

        private string _text;

        #endregion

        #region Data Properties

        public override string Name => Language.EventImageTooltip_CodeRecognized;

        #endregion

        #region Data Properties

        [DataMember(Name = "Text")]
        public string Text
        {
            get => _text;
            set => SetProperty(ref _text, value, nameof(Text));
        }

        #endregion

        #region Methods

        public override bool Matches(MarkerEvent markerEvent)
        {
            if (markerEvent is not CodeRecognizedEvent recognizedEvent)
                return false;

            if (string.IsNullOrEmpty(Text))
                return true;

            // Events without text fail a non-empty filter, and this check keeps Equals from being
            // called on null.
            if (string.IsNullOrEmpty(recognizedEvent.Text))
                return false;

            // Unlike the car-number filter, '*' and '?' get no special handling here; for example,
            // Text "abc" matches "ABC" but not "ABCD".
            return recognizedEvent.Text.Equals(Text, StringComparison.InvariantCultureIgnoreCase);
        }

        #endregion
    }
}
