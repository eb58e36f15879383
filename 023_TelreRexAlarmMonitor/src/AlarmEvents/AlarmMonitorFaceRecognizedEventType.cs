/*
 * Matches face-identified events, optionally narrowed to one group held in GroupList, which is
 * serialized under the name GroupList. Name is a fixed localized caption rather than the default
 * name for the event type.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using TelreRex.Client.SDK.Events;
using TelreRex.Client.Controls;
using TelreRex.Client.SDK;
using System.Windows;
using TelreRex.Client.Localization;

namespace TelreRex.AlarmMonitor.AlarmEvents
{
    /// <summary>
    /// Событие - идентифицировано лицо
    /// </summary>
     [DataContract(Namespace = "")]
    internal class AlarmMonitorFaceRecognizedEventType : AlarmMonitorAnalyticsEventType<FaceIdentifiedEvent>
    {
        /// <summary>
        /// Группа ссылок для события идентификации лица
        /// </summary>
        private GroupList _groupList;

        /// <inheritdoc/>
        public override string Name
        {
            get
            {
                return Global.Language.EventImageTooltip_FaceIdentified;
            }
        }

        /// <summary>
        /// Группа ссылок для события идентификации лица
        /// </summary>
         [DataMember(Name = "GroupList")]
        public GroupList GroupList
        {
            get
            {
                return _groupList;
            }
            set
            {
                SetProperty(ref _groupList, value);
            }
        }

        /// <inheritdoc/>
        public override bool Matches(MarkerEvent markerEvent)
        {
            var ev = markerEvent as FaceIdentifiedEvent;
            if (ev == null)
            {
                // Any other event type, and a null event, never matches.
                return false;
            }

            // The null-conditional check covers both an unset GroupList and a group whose ID is
            // null; in either case every identified face matches.
            if (GroupList?.ID == null)
            {
                return true;
            }

            // Example: with a group whose ID is G, an event whose Groups contains G matches, and
            // one listing only other groups does not.
            return ev.Groups.Contains(GroupList.ID);
        }
    }
}
