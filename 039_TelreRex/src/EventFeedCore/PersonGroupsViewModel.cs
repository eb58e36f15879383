/*
 * Checkable list entry for a person group, taking the group's name and a brush made from its color
 * once, at construction; only IsChecked changes afterward.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Media;
using TelreRex.Client.SDK;
using TelreRex.UICommon.Helpers;

namespace TelreRex.EventFeedCore
{
    public class PersonGroupsViewModel : NotifyObject
    {
        [NotNull]
        public GroupList Group { get; }

        public string Name { get; }

        public SolidColorBrush Brush { get; }

        private bool _isChecked;

        public bool IsChecked
        {
            get => _isChecked;
            set => SetProperty(ref _isChecked, value);
        }

        public PersonGroupsViewModel([NotNull] GroupList group)
        {
            // A null group throws here, so Group is never null.
            Group = group ?? throw new System.ArgumentNullException(nameof(group));
            Name = group.Name;
            Brush = ColorHelper.SolidColorBrush(group.Color);
        }
    }
}
