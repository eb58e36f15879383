/*
 * Checkable wrapper around a GroupList, letting a filter list track which groups are selected.
 */
using TelreRex.Client.SDK;

namespace TelreRex.Reports.Visitors.ViewModels
{
    public class FilterGroup : NotifyObject
    {
        private bool _isChecked;
        /// <summary>
        /// Starts null despite the non-nullable type, so Group must be assigned before it is read.
        /// </summary>
        private GroupList _group = null!;

        public bool IsChecked
        {
            get => _isChecked;
            set => SetProperty(ref _isChecked, value);
        }

        public GroupList Group
        {
            get => _group;
            set => SetProperty(ref _group, value);
        }
    }
}
