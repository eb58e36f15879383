/*
 * Base node of the video panel tree, carrying bindable state, a parent link and child nodes. The
 * root is found by climbing parents until one is not a tree item. A drop is allowed only within
 * the same root and never onto a node's own descendant. DropBefore and DropAfter compute an index
 * in this node's parent collection, and DropInternal detaches the dragged node and inserts it
 * there as a sibling.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TelreRex.Client.SDK;
using TelreRex.UICommon.Behavior;

namespace TelreRex.VideoPanel.ViewModels
{
    /// <summary>
    /// Элемент дерева видеопанелей
    /// </summary>
    internal abstract class WidgetVideoPanelsTreeItemViewModel : NotifyObject, INodeWithParent, IDisposable
    {
        #region Fields

        private bool _isExpanded;
        private bool _isSelected;
        /// <summary>
        /// Items start visible; the other flags start false.
        /// </summary>
        private bool _isVisible = true;
        private string _name = string.Empty;

        #endregion

        #region Properties

        /// <summary>
        /// Развернут ли элемент
        /// </summary>
        public bool IsExpanded
        {
            get => _isExpanded;
            set => SetProperty(ref _isExpanded, value);
        }

        /// <summary>
        /// Выбран ли элемент
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        /// <summary>
        /// Видим ли элемент
        /// </summary>
        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }

        /// <summary>
        /// Имя
        /// </summary>
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        /// <summary>
        /// Родительский элемент
        /// </summary>
        public INodeWithParent Parent { get; set; }

        /// <summary>
        /// Подчиненные элементы
        /// </summary>
        public ObservableCollection<WidgetVideoPanelsTreeItemViewModel> SubElements { get; } = new ObservableCollection<WidgetVideoPanelsTreeItemViewModel>();

        #endregion

        #region Constructors

        protected WidgetVideoPanelsTreeItemViewModel(string name)
        {
            // Enforced only here; the Name setter accepts any value.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("Value cannot be null or empty.", nameof(name));
            }

            _name = name;
        }

        #endregion

        #region Methods

        public INodeWithParent FindRootElement()
        {
            // Returns the first ancestor that is not a tree item, such as the tree itself, or null
            // when the topmost item has no parent.
            if (Parent is WidgetVideoPanelsTreeItemViewModel parentElement)
            {
                return parentElement.FindRootElement();
            }

            return Parent;
        }

        public IReadOnlyList<WidgetVideoPanelsTreeItemViewModel> GetAllLeafsRecursive()
        {
            // Any node without children counts as a leaf, so an empty folder is returned too;
            // order is depth-first.
            var thisSubElements = SubElements.ToList();
            var leafSubElements = new List<WidgetVideoPanelsTreeItemViewModel>();

            foreach (var subElement in thisSubElements)
            {
                if (subElement.SubElements.Count == 0)
                {
                    leafSubElements.Add(subElement);
                    continue;
                }

                var subSubLeafElements = subElement.GetAllLeafsRecursive();
                leafSubElements.AddRange(subSubLeafElements);
            }

            return leafSubElements;
        }

        public virtual void Dispose()
        {
        }

        public bool CanDrop(WidgetVideoPanelsTreeItemViewModel node)
        {
            var thisRootElement = FindRootElement();
            var nodeRootElement = node.FindRootElement();

            // Refuses drags between different trees and drops of a folder onto its own descendant.
            return thisRootElement == nodeRootElement && !IsParentOrSubParentRecursive(node);
        }

        public virtual void DropDirectlyOn(WidgetVideoPanelsTreeItemViewModel node)
        {
            
        }

        public virtual void DropBefore(WidgetVideoPanelsTreeItemViewModel node)
        {
            var parentSubItemCollection = GetParentSubItemsCollection();
            var thisIndex = parentSubItemCollection.IndexOf(this);
            var draggableIndex = parentSubItemCollection.IndexOf(node);

            // Adjusts for removal of the dragged node: in [A, B, C], dropping A before C gives
            // index 2 - 1 = 1, and after A is removed [B, C] becomes [B, A, C].
            var insertIndex = thisIndex;

            if (draggableIndex >= 0 && draggableIndex < thisIndex)
            {
                insertIndex -= 1;
            }

            DropInternal(node, insertIndex);
        }

        public virtual void DropAfter(WidgetVideoPanelsTreeItemViewModel node)
        {
            var parentSubItemCollection = GetParentSubItemsCollection();
            var thisIndex = parentSubItemCollection.IndexOf(this);
            var draggableIndex = parentSubItemCollection.IndexOf(node);

            // In [A, B, C], dropping A after B gives 1 + 1 - 1 = 1, yielding [B, A, C]; a node
            // from later in the list or another collection needs no adjustment.
            var insertIndex = thisIndex + 1;

            if (draggableIndex >= 0 && draggableIndex < thisIndex)
            {
                insertIndex -= 1;
            }

            DropInternal(node, insertIndex);
        }

        public abstract void UpdateHierarchy();

        public abstract string GetUniqueName();

        private void DropInternal(WidgetVideoPanelsTreeItemViewModel node, int insertIndex)
        {
            // A target missing from its parent collection gives IndexOf -1, so the insert falls
            // back to the front.
            if (insertIndex < 0)
            {
                insertIndex = 0;

            }

            var subItemsCollection = GetParentSubItemsCollection();

            var previousParent = node.Parent;

            if (previousParent is WidgetVideoPanelsTree widgetVideoPanelsTree)
            {
                widgetVideoPanelsTree.TreeItemsInternal.Remove(node);
            }
            else if (previousParent is WidgetVideoPanelsTreeFolder parentFolder)
            {
                parentFolder.SubElements.Remove(node);
            }

            // The dragged node becomes a sibling of this node, not its child.
            node.Parent = Parent;
            node.UpdateHierarchy();

            // Indexes at or past the end append, which covers shrinkage after removing the node
            // from the same collection.
            if (insertIndex >= subItemsCollection.Count)
            {
                subItemsCollection.Add(node);
            }
            else
            {
                subItemsCollection.Insert(insertIndex, node);
            }

            // Ensures the parent folder is expanded so the moved node is visible.
            if (Parent is WidgetVideoPanelsTreeFolder folder)
            {
                folder.Expand();
            }
        }

        /// <summary>
        /// Tree root and folder parents expose their child lists; any other parent gives an empty
        /// array, whose IndexOf is -1.
        /// </summary>
        private IList<WidgetVideoPanelsTreeItemViewModel> GetParentSubItemsCollection() => Parent switch
        {
            WidgetVideoPanelsTree tree => tree.TreeItemsInternal,
            WidgetVideoPanelsTreeFolder folder => folder.SubElements,
            _ => Array.Empty<WidgetVideoPanelsTreeItemViewModel>()
        };

        private bool IsParentOrSubParentRecursive(WidgetVideoPanelsTreeItemViewModel item)
        {
            // Only folder ancestors are checked, walking up until the parent is not a folder.
            if (Parent is WidgetVideoPanelsTreeFolder parentFolder)
            {
                if (parentFolder == item)
                {
                    return true;
                }

                return parentFolder.IsParentOrSubParentRecursive(item);
            }

            return false;
        }

        #endregion
    }
}
