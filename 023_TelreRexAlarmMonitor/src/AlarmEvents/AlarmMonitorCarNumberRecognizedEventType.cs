/*
 * Filters recognized car-number events by a serialized Number that is either exact plate text or a
 * wildcard pattern containing '*' or '?'. Both modes ignore case, and an empty Number accepts
 * every such event.
 */
namespace TelreRex.AlarmMonitor.AlarmEvents
{
    using System;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Text.RegularExpressions;
    using static TelreRex.Client.Localization.Global;
    using TelreRex.Client.SDK;
    using TelreRex.Client.SDK.Events;
    using TelreRex.UICommon.Helpers;
    using static TelreRex.AlarmMonitor.AlarmEvents.AlarmMonitorAnalyticsEventType;

    [DataContract(Namespace = "")]
    class AlarmMonitorCarNumberRecognizedEventType : AlarmMonitorAnalyticsEventType<CarNumberRecognizedEvent>
    {
        #region Data Members

        private string _number;

        #endregion

        #region Data Properties

        public override string Name => Language.EventImageTooltip_CarNumberRecognized;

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
            if (markerEvent is not CarNumberRecognizedEvent carNumberRecognizedEvent)
                return false;

            // Doing this check first also keeps a null Number from reaching the Contains calls
            // below.
            if (string.IsNullOrEmpty(Number))
                return true;

            // An event without number text cannot satisfy a non-empty filter, and this check keeps
            // a null input away from Regex.IsMatch.
            if (string.IsNullOrEmpty(carNumberRecognizedEvent.Number))
                return false;

            // The presence of '*' or '?' alone selects pattern mode; the regular expression itself
            // comes from RegExHelper.WildCardToRegular.
            if (Number.Contains("*") || Number.Contains("?"))
            {
                // Ignores case, as the literal comparison below does.
                return Regex.IsMatch(carNumberRecognizedEvent.Number, RegExHelper.WildCardToRegular(Number), RegexOptions.IgnoreCase);
            }
            else
            {
                // Example: the filter "ab123" equals the event number "AB123" because the ordinal
                // comparison ignores case.
                return string.Equals(Number, carNumberRecognizedEvent.Number, StringComparison.OrdinalIgnoreCase);
            }
        }

        #endregion
    }
}
