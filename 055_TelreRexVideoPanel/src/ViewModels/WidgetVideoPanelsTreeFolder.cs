/*
 * A folder node in the video panel tree that can hold panels and other folders. Expand and
 * Collapse set the expanded state on the folder and on every nested folder, and the two commands
 * are enabled by the current state. The drop overrides move a node, then pass the tree root to the
 * synchronizer through RaiseTreeChanged. Renaming refreshes the hierarchy of all descendants.
 * GetHierarchy builds the folder's path from the names of its ancestor folders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Catel.MVVM;
using TelreRex.Client.Helpers;
using TelreRex.Client.SDK;
using TelreRex.UICommon;

namespace TelreRex.VideoPanel.ViewModels
{
    /// <summary>
    /// Папка с видеопанелями
    /// </summary>
    internal class WidgetVideoPanelsTreeFolder : WidgetVideoPanelsTreeItemViewModel
    {
        #region Fields

        /// <summary>
        /// Синхронизуемый объект видеопанелей
        /// </summary>
        private VideoPanelTreeSynchronizer VideoPanelTreeSynchronizer { get; }

        #endregion

        #region Commands

        /// <summary>
        /// Команда - развернуть папку
        /// </summary>
        public Command ExpandCommand { get; }

        /// <summary>
        ///  Команда - свернуть папку
        /// </summary>
        public Command CollapseCommand { get; }

        /// <summary>
        /// Источник перетаскивания
        /// </summary>
        public DragSourceBase<WidgetVideoPanelsTreeFolder> DragSource { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// Инициализация
        /// </summary>
        /// <param name="name">Имя папки</param>
        /// <param name="videoPanelTreeSynchronizer">Синхронизуемый объект видеопанелей</param>
        public WidgetVideoPanelsTreeFolder(string name, VideoPanelTreeSynchronizer videoPanelTreeSynchronizer)
            : base(name)
        {
            // The synchronizer is required because every drop notifies it.
            VideoPanelTreeSynchronizer = videoPanelTreeSynchronizer ?? throw new ArgumentNullException(nameof(videoPanelTreeSynchronizer));

            // Each command's availability reads IsExpanded when queried, so Expand is enabled only
            // while collapsed and Collapse only while expanded.
            ExpandCommand = new Command(Expand, () => !IsExpanded);
            CollapseCommand = new Command(Collapse, () => IsExpanded);

            // Dragging a folder offers both copy and move.
            DragSource = new DragSource<WidgetVideoPanelsTreeFolder>(this) { Effects = DragDropEffects.Copy | DragDropEffects.Move };
        }

        #endregion

        #region Methods

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            // A rename changes the path of everything below, so descendants re-run
            // UpdateHierarchy.
            if (propertyName == nameof(Name))
            {
                UpdateHierarchy();
            }
        }

        /// <summary>
        /// Свернуть папку с видеопанелями
        /// </summary>
        public void Collapse()
        {
            SetAllSubExpanded(false);
        }

        /// <summary>
        /// Развернуть папку с видеопанелями
        /// </summary>
        public void Expand()
        {
            SetAllSubExpanded(true);
        }

        /// <summary>
        /// Установка развернутости папки и всех вложенных рекурсивно
        /// </summary>
        /// <param name="isExpanded">Развернуто</param>
        private void SetAllSubExpanded(bool isExpanded)
        {
            // Non-folder children are left alone; only nested folders recurse.
            IsExpanded = isExpanded;

            foreach (var element in SubElements)
            {
                if (element is WidgetVideoPanelsTreeFolder folder)
                {
                    folder.SetAllSubExpanded(isExpanded);
                }
            }
        }

        /// <summary>
        /// Получить иерархию папки с видеопанелями
        /// </summary>
        public Hierarchy GetHierarchy()
        {
            Hierarchy parentHierarchy = null;

            // Recursion climbs only through folder parents; a folder directly under the tree root
            // starts a fresh path.
            if (Parent is WidgetVideoPanelsTreeFolder parentFolder)
            {
                parentHierarchy = parentFolder.GetHierarchy();
            }

            // Example: folder "B" inside folder "A" gives the path ["A", "B"]; "A" alone gives
            // ["A"].
            return new Hierarchy(new List<string>(parentHierarchy?.Path ?? Array.Empty<string>()) {Name});
        }

        public override void DropDirectlyOn(WidgetVideoPanelsTreeItemViewModel node)
        {
            // Detaches the node from its tree-root or folder parent, then appends it as this
            // folder's last child.
            var previousParent = node.Parent;

            if (previousParent is WidgetVideoPanelsTree widgetVideoPanelsTree)
            {
                widgetVideoPanelsTree.TreeItemsInternal.Remove(node);
            }
            else if (previousParent is WidgetVideoPanelsTreeFolder parentFolder)
            {
                parentFolder.SubElements.Remove(node);
            }

            node.Parent = this;
            // Called after Parent is reassigned so descendants derive their paths from the new
            // location.
            node.UpdateHierarchy();
            SubElements.Add(node);
            // Expanded so the dropped node is visible.
            Expand();

            var rootElement = FindRootElement();
            // The whole tree is reported from its root, not just this folder.
            VideoPanelTreeSynchronizer.RaiseTreeChanged(rootElement);
        }

        public override void DropBefore(WidgetVideoPanelsTreeItemViewModel node)
        {
            base.DropBefore(node);

            // The base class inserts the node beside this folder in its parent's collection; the
            // notification follows the move.
            var rootElement = FindRootElement();
            VideoPanelTreeSynchronizer.RaiseTreeChanged(rootElement);
        }

        public override void DropAfter(WidgetVideoPanelsTreeItemViewModel node)
        {
            base.DropAfter(node);

            var rootElement = FindRootElement();
            VideoPanelTreeSynchronizer.RaiseTreeChanged(rootElement);
        }

        public override void UpdateHierarchy()
        {
            foreach (var widgetVideoPanelsTreeItem in SubElements)
            {
                widgetVideoPanelsTreeItem.UpdateHierarchy();
            }
        }

        public override string GetUniqueName()
        {
            // All folders in the tree are gathered when the root is a WidgetVideoPanelsTree,
            // otherwise none.
            var folders = FindRootElement() is WidgetVideoPanelsTree tree
                ? tree.FindTreeViewItemsRecursive(item => item is WidgetVideoPanelsTreeFolder).Cast<WidgetVideoPanelsTreeFolder>()
                : Array.Empty<WidgetVideoPanelsTreeFolder>();
            // A name not already used by any folder is produced from the base name and the "{0}
            // ({1})" pattern.
            return UniqueNameHelper.GetUniqueName(folders
                .Select(v => v.Name)
                .ToList(), "Новая папка", "{0} ({1})");
        }

        #endregion
    }
}
