/*
 * Matches text-integration events whose text contains the Text setting, compared ordinally and
 * ignoring case.
 */
using System;
using System.Runtime.Serialization;
using TelreRex.Client.SDK.Events;
using TelreRex.Client.Controls;
using TelreRex.Client.SDK;

namespace TelreRex.AlarmMonitor.AlarmEvents
{
    /// <summary>
    /// Текст из привязанного стороннего ПО
    /// </summary>
     [DataContract(Namespace = "")]
    internal class AlarmMonitorTextIntegrationEventType : AlarmMonitorAnalyticsEventType<TextIntegrationEvent>
    {
        /// <summary>
        /// Текст
        /// </summary>
        private string _text;

        /// <summary>
        /// Искомый текст
        /// </summary>
         [DataMember(Name = "Text")]
        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                SetProperty(ref _text, value);
            }
        }

        /// <inheritdoc/>
        public override bool Matches(MarkerEvent markerEvent)
        {
            var ev = markerEvent as TextIntegrationEvent;
            if (ev == null)
            {
                return false;
            }

            // An unset or empty Text accepts every text event, even one that carries no text.
            if (string.IsNullOrEmpty(Text))
            {
                return true;
            }

            // A null event text cannot contain a non-empty search string, so it is rejected before
            // IndexOf is called.
            if (ev.Text == null)
            {
                return false;
            }

            // Example: Text "door" matches "Front DOOR opened" because IndexOf returns 6, not -1.
            return ev.Text.IndexOf(Text, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
