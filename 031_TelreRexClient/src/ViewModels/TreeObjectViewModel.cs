using System;
using System.Collections.ObjectModel;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// A node of the channel tree: a folder or a channel, with its parent and its sub-elements and
    /// the view state (visible, expanded, selected) that the tree and its search set.
    /// </summary>
    public abstract class TreeObjectViewModel : NotifyObject, IDisposable
    {
        private bool _isVisible = true;
        private bool _isExpanded;
        private bool _isSelected;

        public abstract string Name { get; }

        public TreeObjectViewModel Parent { get; set; }

        public ObservableCollection<TreeObjectViewModel> SubElements { get; } = new();

        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }

        public bool IsExpanded
        {
            get => _isExpanded;
            set => SetProperty(ref _isExpanded, value);
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        public override string ToString() => Name;

        /// <summary>
        /// Disposes the subtree.
        /// </summary>
        public virtual void Dispose()
        {
            foreach (var item in SubElements)
                item.Dispose();
        }
    }
}
