using System.Linq;
using System.Runtime.Serialization;
using TelreRex.Client.SDK.Events;
using System.Collections.ObjectModel;
using TelreRex.Client.Localization;
using TelreRex.Client.SDK;

namespace TelreRex.AlarmMonitor.AlarmEvents
{
    /// <summary>
    /// Событие - идентифицировано лицо, не входящее в исключенные группы
    /// </summary>
     [DataContract(Namespace = "")]
    internal class AlarmMonitorFaceExcludeGroupsEventType : AlarmMonitorAnalyticsEventType<FaceIdentifiedEvent>
    {
        /// <summary>
        /// Группы ссылок для события идентификации лица
        /// </summary>
        private ObservableCollection<GroupList> _groups;

        /// <summary>
        /// Список групп лиц для исключения событий
        /// </summary>
         [DataMember(Name = "Groups")]
        public ObservableCollection<GroupList> Groups
        {
            get
            {
                return _groups;
            }
            set
            {
                SetProperty(ref _groups, value);
            }
        }

        /// <inheritdoc/>
        public override string Name
        {
            get
            {
                return Global.Language.EventImageTooltip_FaceExcludeGroups;
            }
        }

        /// <inheritdoc/>
        public override bool Matches(MarkerEvent markerEvent)
        {
            // Only identified faces are considered; a null or other event never matches.
            var ev = markerEvent as FaceIdentifiedEvent;
            if (ev == null)
            {
                return false;
            }

            // A null or empty exclusion list excludes nothing, so every identified face matches.
            if (Groups == null)
            {
                return true;
            }

            if (Groups.Count == 0)
            {
                return true;
            }

            // A face that belongs to no group is not treated as outside the excluded groups and
            // does not match.
            if (ev.Groups.Count == 0)
            {
                return false;
            }

            // вернуть TRUE, если у события нет общих групп
            return !Groups.Select(x => x.ID).Intersect(ev.Groups).Any();
        }

    }
}
