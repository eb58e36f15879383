/*
 * Adapts the generic group-selection control to person groups (GroupList) on a sound-notification
 * source. Groups are loaded from the person-group service and matched to a source by ID. Results
 * are written back either as the single GroupList or as the PersonGroups collection of checked
 * items.
 */
using System.Threading;
using System.Collections.Generic;
using System.Threading.Tasks;
using Catel.IoC;
using TelreRex.Client.SDK;
using System.Linq;
using System.Collections.ObjectModel;

namespace TelreRex.Client.ViewModels
{
    public class PersonGroupsControl : GroupsControl<GroupList, SoundNotificationSourceViewModel>
    {
        protected override bool GroupFunc(GroupList element, SoundNotificationSourceViewModel ev)
        {
            // Compares IDs rather than references, so a freshly loaded group object still matches
            // the one the source already holds.
            return ev?.GroupList?.ID == element.ID;
        }

        protected override bool GroupsFunc(GroupList element, SoundNotificationSourceViewModel ev)
        {
            // The == true turns a null source or a null PersonGroups collection into false instead
            // of a null bool.
            return ev?.PersonGroups?.Any(y => y.ID == element.ID) == true;
        }

        protected override Task<IReadOnlyList<GroupList>> GetGroupsAsync(CancellationToken cancellationToken)
        {
            // The service is resolved through Catel's dependency resolver on every load, not
            // cached.
            var personGroupService = this.GetDependencyResolver().Resolve<IPersonGroupService>();
            return personGroupService.GetAllGroupsAsync(cancellationToken);
        }

        protected override void SetGroupsValue(SoundNotificationSourceViewModel deviceEventType, IReadOnlyList<SelectableElement<GroupList>> selectableElements)
        {
            // Replaces the whole collection with a new one holding only the checked elements, in
            // list order; with nothing checked it becomes empty, not null.
            deviceEventType.PersonGroups = new ObservableCollection<GroupList>(selectableElements.Where(x => x.IsChecked).Select(x => x.Element));
        }

        protected override void SetGroupValue(SoundNotificationSourceViewModel eventType, GroupList value)
        {
            eventType.GroupList = value;
        }

        protected override GroupList GetGroupValue(SoundNotificationSourceViewModel eventType)
        {
            return eventType.GroupList;
        }
    }
}
