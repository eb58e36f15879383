/*
 * Adapts the generic group-selection control to car groups on a sound-notification source. Groups
 * are loaded from the car-group service and matched to a source by ID. Results are written back
 * either as the single CarGroup or as the CarGroups collection of checked items.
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
    public class CarGroupsControl : GroupsControl<CarGroup, SoundNotificationSourceViewModel>
    {
        protected override bool GroupFunc(CarGroup element, SoundNotificationSourceViewModel ev)
        {
            // Compares IDs rather than references, so a freshly loaded group object still matches
            // the group the source already holds.
            return ev?.CarGroup?.ID == element.ID;
        }

        protected override bool GroupsFunc(CarGroup element, SoundNotificationSourceViewModel ev)
        {
            // The == true turns a null source or a null CarGroups collection into false instead of
            // a null bool.
            return ev?.CarGroups?.Any(y => y.ID == element.ID) == true;
        }

        protected override Task<IReadOnlyList<CarGroup>> GetGroupsAsync(CancellationToken cancellationToken)
        {
            // The service is resolved through Catel's dependency resolver on every load, not
            // cached.
            var carGroupService = this.GetDependencyResolver().Resolve<ICarGroupService>();
            return carGroupService.GetAllGroupsAsync(cancellationToken);
        }

        protected override void SetGroupsValue(SoundNotificationSourceViewModel deviceEventType, IReadOnlyList<SelectableElement<CarGroup>> selectableElements)
        {
            // Replaces the whole collection with a new one holding only the checked elements, in
            // list order; with nothing checked it becomes empty, not null.
            deviceEventType.CarGroups = new ObservableCollection<CarGroup>(selectableElements.Where(x => x.IsChecked).Select(x => x.Element));
        }

        protected override void SetGroupValue(SoundNotificationSourceViewModel eventType, CarGroup value)
        {
            eventType.CarGroup = value;
        }

        protected override CarGroup GetGroupValue(SoundNotificationSourceViewModel eventType)
        {
            return eventType.CarGroup;
        }
    }
}
