/*
 * Builds and maintains a folder tree of video panel view models that mirrors the service's panel
 * list, where each panel's Hierarchy path decides the nested folders it lands in. The constructor
 * builds the tree and then listens to the service collection: additions are embedded next to their
 * preceding panel, removals are taken out, and a reset rebuilds everything, all run through the
 * dispatcher. Tree edits flow through the shared synchronizer. The tree that owns a changed root
 * writes each panel's depth-first position back to the service, then signals index updates so
 * every other tree on the same synchronizer rebuilds itself. Favourites, copying, creation and
 * removal are delegated to the widget and the service.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Catel.Data;
using Catel.Services;
using TelreRex.Client.Localization;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.UICommon;
using TelreRex.UICommon.Behavior;

namespace TelreRex.VideoPanel.ViewModels
{
	class WidgetVideoPanelsTree : NotifyObject, IDisposable, INodeWithParent
	{
		/// <summary>
		/// Flat list of every panel view model at any depth, used for lookups and the removal count
		/// check. CreatePanel adds to it, and the removal paths remove from or clear it alongside
		/// the tree.
		/// </summary>
		private readonly ObservableCollection<VideoPanelItemViewModel> _allPanelsViewModels = new ObservableCollection<VideoPanelItemViewModel>();

		private readonly ChangeNotificationWrapper _videoPanelsWrapper;

		/// <summary>
		/// Root-level nodes. This collection is mutable inside the class, while TreeItems exposes a
		/// read-only view of the same items.
		/// </summary>
		internal readonly ObservableCollection<WidgetVideoPanelsTreeItemViewModel> TreeItemsInternal;

		public ReadOnlyObservableCollection<WidgetVideoPanelsTreeItemViewModel> TreeItems { get; }

		public ReadOnlyObservableCollection<VideoPanelItemViewModel> AllItems { get; }

		private VideoPanelWidget Widget { get; }

		private IVideoPanelService VideoPanelService { get; }

		private IDispatcherService DispatcherService { get; }

		private VideoPanelTreeSynchronizer TreeSynchronizer { get; }
		
		public event EventHandler ConstructTreeEnded;

		public WidgetVideoPanelsTree(VideoPanelWidget widget, IVideoPanelService videoPanelService, IDispatcherService dispatcherService, VideoPanelTreeSynchronizer treeSynchronizer)
		{
			Widget = widget ?? throw new ArgumentNullException("widget");
			VideoPanelService = videoPanelService ?? throw new ArgumentNullException("videoPanelService");
			DispatcherService = dispatcherService ?? throw new ArgumentNullException("dispatcherService");
			TreeSynchronizer = treeSynchronizer ?? throw new ArgumentNullException("treeSynchronizer");
			
			Widget.CheckFavorites(VideoPanelService);

			TreeItemsInternal = new ObservableCollection<WidgetVideoPanelsTreeItemViewModel>();
			TreeItems = new ReadOnlyObservableCollection<WidgetVideoPanelsTreeItemViewModel>(TreeItemsInternal);
			AllItems = new ReadOnlyObservableCollection<VideoPanelItemViewModel>(_allPanelsViewModels);

			// The tree is built before subscribing to the panel collection. Panels present at
			// construction are embedded once by ConstructTree, and only later changes arrive
			// through VideoPanels_CollectionChanged.
			ConstructTree();

			_videoPanelsWrapper = new ChangeNotificationWrapper(VideoPanelService.VideoPanels);
			_videoPanelsWrapper.CollectionChanged += VideoPanels_CollectionChanged;

			TreeSynchronizer.TreeChanged += TreeSynchronizerOnTreeChanged;
			TreeSynchronizer.IndexesUpdated += TreeSynchronizerOnIndexesUpdated;
			TreeSynchronizer.NewFolderCreated += TreeSynchronizerOnNewFolderCreated;
		}

		/// <summary>
		/// Visits only root-level items in TreeItems.
		/// </summary>
		public void ExpandAll()
		{
			foreach (var item in TreeItems)
			{
				if (item is WidgetVideoPanelsTreeFolder folder)
				{
					folder.Expand();
				}
			}
		}

		public void CollapseAll()
		{
			foreach (var item in TreeItems)
			{
				if (item is WidgetVideoPanelsTreeFolder folder)
				{
					folder.Collapse();
				}
			}
		}

		/// <summary>
		/// Matches by panel ID through IsMatch; a null panel yields null.
		/// </summary>
		public VideoPanelItemViewModel FindPanelViewModel(TelreRex.Client.SDK.VideoPanel videoPanel)
		{
			return _allPanelsViewModels.FirstOrDefault(panel => panel.IsMatch(videoPanel));
		}

		public VideoPanelItemViewModel FindPanelViewModel(string videoPanelID)
		{
			return _allPanelsViewModels.FirstOrDefault(panel => panel.VideoPanel.ID == videoPanelID);
		}

		/// <summary>
		/// Panels are removed through the service rather than from the tree directly. The folder
		/// node itself, with any subfolders it holds, is then detached from its parent folder or
		/// from the root.
		/// </summary>
		public void RemoveFolder(WidgetVideoPanelsTreeFolder folderViewModel)
		{
			RemoveAllPanelsFromFolder(folderViewModel);
			if (folderViewModel.Parent is WidgetVideoPanelsTreeFolder parentFolder)
			{
				parentFolder.SubElements.Remove(folderViewModel);
			}
			else
			{
				TreeItemsInternal.Remove(folderViewModel);
			}
		}

		public bool CanRemoveVideoPanel(VideoPanelItemViewModel videoPanelItemView)
		{
			if (videoPanelItemView == null)
			{
				return false;
			}
			
			const int countVideoPanelsForRemove = 1;
			return CanRemoveVideoPanelsCount(countVideoPanelsForRemove);
		}

		public bool CanClearVideoPanel(VideoPanelItemViewModel videoPanelItemView)
		{
			if (videoPanelItemView == null)
			{
				return false;
			}

			return !videoPanelItemView.CheckIfAllCellsEmpty();
		}

		public bool CanRemoveVideoPanelsFolder(WidgetVideoPanelsTreeFolder widgetVideoPanelsTreeFolder)
		{
			if (widgetVideoPanelsTreeFolder == null)
			{
				return false;
			}

			// Counts panels anywhere under the folder. Removal is allowed only if at least one
			// panel would remain: with 3 panels overall, a folder holding 2 passes and a folder
			// holding 3 fails.
			var countVideoPanelsForRemove = widgetVideoPanelsTreeFolder.GetAllLeafsRecursive().Where(model => model is VideoPanelItemViewModel).ToList().Count;
			return CanRemoveVideoPanelsCount(countVideoPanelsForRemove);
		}

		public IReadOnlyList<WidgetVideoPanelsTreeItemViewModel> FindTreeViewItemsRecursive(Func<WidgetVideoPanelsTreeItemViewModel, bool> filter)
		{
			var result = new List<WidgetVideoPanelsTreeItemViewModel>();
			FindTreeViewItemsRecursive(filter, TreeItemsInternal, result);
			return result;
		}

		/// <summary>
		/// Strictly greater, so the last remaining panel can never be removed.
		/// </summary>
		private bool CanRemoveVideoPanelsCount(int countVideoPanelsForRemove)
		{
			return _allPanelsViewModels.Count > countVideoPanelsForRemove;
		}

		private void RemoveAllPanelsFromFolder(WidgetVideoPanelsTreeFolder folderViewModel)
		{
			// Iterates a snapshot, since removing panels through the service can change
			// SubElements while the loop runs.
			foreach (var item in folderViewModel.SubElements.ToList())
			{
				if (item is VideoPanelItemViewModel channelItem)
				{
					VideoPanelService.RemoveVideoPanel(channelItem.VideoPanel);
				}
				else if (item is WidgetVideoPanelsTreeFolder folder)
				{
					RemoveAllPanelsFromFolder(folder);
				}
			}
		}

		/// <summary>
		/// Embeds panels in service order, so siblings within each folder follow that order.
		/// Folders created while embedding start expanded; the root-level ones are then collapsed
		/// before ConstructTreeEnded is raised.
		/// </summary>
		private void ConstructTree()
		{
			foreach (var videoPanel in VideoPanelService.VideoPanels)
			{
				EmbedPanel(videoPanel);
			}

			foreach (var item in TreeItems)
			{
				if (item is WidgetVideoPanelsTreeFolder widgetVideoPanelsTreeFolder)
				{
					widgetVideoPanelsTreeFolder.Collapse();
				}
			}
		
			ConstructTreeEnded?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Walks the panel's Hierarchy path, finding or creating one folder per segment under the
		/// previous one. For path ["A", "B"] it finds or adds A under the root, with the tree as
		/// parent, then B inside A, and places the panel in B. An empty path puts the panel at the
		/// root.
		/// </summary>
		private void EmbedPanel(TelreRex.Client.SDK.VideoPanel videoPanel, TelreRex.Client.SDK.VideoPanel neighbourPanel = null)
		{
			var folders = videoPanel.Hierarchy.Path;
			WidgetVideoPanelsTreeFolder folder = null;
			if (folders.Count > 0)
			{
				ICollection<WidgetVideoPanelsTreeItemViewModel> elements = TreeItemsInternal;
				foreach (var folderName in folders)
				{
					INodeWithParent parent = folder;
					if (parent == null)
					{
						parent = this;
					}

					folder = FindOrAddFolder(parent, elements, folderName);

					elements = folder.SubElements;
				}
			}

			if (folder != null)
			{
				var channelViewModel = CreatePanel(videoPanel, folder);
				Embed(folder.SubElements, channelViewModel);
			}
			else
			{
				var channelViewModel = CreatePanel(videoPanel, this);
				Embed(TreeItemsInternal, channelViewModel);
			}

			void Embed(ObservableCollection<WidgetVideoPanelsTreeItemViewModel> collection, VideoPanelItemViewModel channelViewModel)
			{
				// When a neighbour is given and found in the target collection, the new item goes
				// directly after it. A null neighbour, or one that lives in another folder, sends
				// the item to the end.
				var neighbourIndex = neighbourPanel == null
									? -1
									: collection.ToList().FindIndex(item =>
										{
											var channelItem = item as VideoPanelItemViewModel;
											return channelItem != null && channelItem.VideoPanel == neighbourPanel;
										});
				if (neighbourIndex >= 0)
				{
					collection.Insert(neighbourIndex + 1, channelViewModel);
				}
				else
				{
					collection.Add(channelViewModel);
				}
			}
		}

		private WidgetVideoPanelsTreeFolder FindOrAddFolder(INodeWithParent parentFolder, ICollection<WidgetVideoPanelsTreeItemViewModel> elements, string folderName)
		{
			var folder = FindFolder(elements, folderName);
			if (folder == null)
			{
				folder = CreateFolder(folderName, parentFolder);
				elements.Add(folder);
			}

			return folder;
		}

		private static WidgetVideoPanelsTreeFolder FindFolder(ICollection<WidgetVideoPanelsTreeItemViewModel> elements, string folderName)
		{
			// Filters by name before type, so a panel with the same name as the wanted folder is
			// skipped and a new folder gets created.
			return elements.Where(f => f.Name == folderName).OfType<WidgetVideoPanelsTreeFolder>().FirstOrDefault();
		}

		private WidgetVideoPanelsTreeFolder CreateFolder(string folderName, INodeWithParent parent)
		{
			var folder = new WidgetVideoPanelsTreeFolder(folderName, TreeSynchronizer)
			             {
				             Parent = parent,
			             };
			folder.Expand();
			
			return folder;
		}

		private VideoPanelItemViewModel CreatePanel(TelreRex.Client.SDK.VideoPanel videoPanel, INodeWithParent parent)
		{
			bool isFavorite = Widget.IsFavorite(videoPanel);
			var channelViewModel = new VideoPanelItemViewModel(videoPanel, TreeSynchronizer, VideoPanelService)
			                       {
				                       IsFavorite = isFavorite,
				                       Parent = parent,
			                       };

			// Every created item is registered in the flat list, which the lookups and
			// CanRemoveVideoPanelsCount rely on.
			_allPanelsViewModels.Add(channelViewModel);
			return channelViewModel;
		}

		private void TakeoutPanel(TelreRex.Client.SDK.VideoPanel videoPanel)
		{
			RemoveTreeObjectByPanel(videoPanel, TreeItemsInternal);
		}

		/// <summary>
		/// Depth-first search for the item whose panel matches by ID. Once found, the item is
		/// removed from its collection and from the flat list and disposed. The method then returns
		/// at once, because the collection being enumerated has just changed. Returns whether the
		/// panel was found at this level or below.
		/// </summary>
		private bool RemoveTreeObjectByPanel(TelreRex.Client.SDK.VideoPanel videoPanel, ICollection<WidgetVideoPanelsTreeItemViewModel> treeObject)
		{
			var wasFound = false;
			foreach (var viewObject in treeObject)
			{
				if (viewObject is VideoPanelItemViewModel channelViewModel)
				{
					if (channelViewModel.IsMatch(videoPanel))
					{
						treeObject.Remove(channelViewModel);
						_allPanelsViewModels.Remove(channelViewModel);
						channelViewModel.Dispose();
						return true;
					}

					if (channelViewModel.SubElements != null && channelViewModel.SubElements.Count > 0)
					{
						var foundInSubLevel = RemoveTreeObjectByPanel(videoPanel, channelViewModel.SubElements);
						if (foundInSubLevel)
						{
							wasFound = true;
						}
					}
				}
				else if (viewObject is WidgetVideoPanelsTreeFolder
				         && viewObject.SubElements != null
				         && viewObject.SubElements.Count > 0)
				{
					var foundInSubLevel = RemoveTreeObjectByPanel(videoPanel, viewObject.SubElements);
					if (foundInSubLevel)
					{
						wasFound = true;
					}
				}
			}

			return wasFound;
		}

		private void VideoPanels_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// BeginInvokeIfRequired runs the update on the dispatcher thread. Replace and Move are
			// ignored, and any other unlisted action throws.
			DispatcherService.BeginInvokeIfRequired(() =>
			                                        {
				                                        switch (e.Action)
				                                        {
					                                        case NotifyCollectionChangedAction.Add:
						                                        var videoPanels = (ReadOnlyObservableCollection<TelreRex.Client.SDK.VideoPanel>)sender;
						                                        // The neighbour is the panel just before the
						                                        // insertion point. An item added at index 4 is
						                                        // placed after the panel at index 3; one added at
						                                        // index 0 has no neighbour and is appended.
						                                        var index = e.NewStartingIndex - 1;
						                                        var neighbourPanel = index >= 0 && index < videoPanels.Count ? videoPanels[index] : null;
						                                        foreach (TelreRex.Client.SDK.VideoPanel videoPanel in e.NewItems)
						                                        {
							                                        EmbedPanel(videoPanel, neighbourPanel);
						                                        }

						                                        break;
					                                        case NotifyCollectionChangedAction.Remove:
						                                        foreach (TelreRex.Client.SDK.VideoPanel videoPanel in e.OldItems)
						                                        {
							                                        TakeoutPanel(videoPanel);
						                                        }

						                                        break;
					                                        case NotifyCollectionChangedAction.Reset:
						                                        TreeItemsInternal.Clear();
						                                        _allPanelsViewModels.Clear();
						                                        ConstructTree();
						                                        break;
					                                        case NotifyCollectionChangedAction.Replace:
					                                        case NotifyCollectionChangedAction.Move:
						                                        break;
					                                        default:
						                                        throw new ArgumentOutOfRangeException();
				                                        }
			                                        });
		}

		/// <summary>
		/// Pre-order walk: each node is tested before its children, so the results list parents
		/// ahead of their contents.
		/// </summary>
		private static void FindTreeViewItemsRecursive(Func<WidgetVideoPanelsTreeItemViewModel, bool> filter, IEnumerable<WidgetVideoPanelsTreeItemViewModel> source, List<WidgetVideoPanelsTreeItemViewModel> result)
		{
			if  (filter == null)
			{
				throw new ArgumentNullException(nameof(filter));
			}
			
			if (source == null)
			{
				throw new ArgumentNullException(nameof(source));
			}
			
			if (result == null)
			{
				throw new ArgumentNullException(nameof(result));
			}

			foreach (var item in source)
			{
				if (filter(item))
				{
					result.Add(item);
				}

				if (item.SubElements != null && item.SubElements.Any())
				{
					FindTreeViewItemsRecursive(filter, item.SubElements, result);
				}
			}
		}

		public void CreateNewVideoPanel()
		{
			// The new panel gets a name unique among existing panels, based on the localized View
			// text, and is then selected in the widget. It is not added to the tree here; tree
			// nodes come from the service's collection changes.
			var videoPanel = VideoPanelFactory.CreateEmptyPanel(UniqueNameHelper.GetUniqueName(VideoPanelService.VideoPanels.Select(v => v.Name).ToList(), Global.Language.View), 3, 3);
			VideoPanelService.AddVideoPanel(videoPanel);
			Widget.SelectedVideoPanelID = videoPanel.ID;
		}

		public void CreateNewFolder()
		{
			var folders = new List<WidgetVideoPanelsTreeItemViewModel>();
			// Folder names are made unique against folders at every depth, and the new folder is
			// added at the root.
			FindTreeViewItemsRecursive(item => item is WidgetVideoPanelsTreeFolder, TreeItemsInternal, folders);

			var widgetVideoPanelsTreeFolder = new WidgetVideoPanelsTreeFolder(UniqueNameHelper.GetUniqueName(folders.Cast<WidgetVideoPanelsTreeFolder>().Select(v => v.Name).ToList(), "Новая папка"), TreeSynchronizer)
			                                  {
				                                  Parent = this,
			                                  };
			
			TreeItemsInternal.Add(widgetVideoPanelsTreeFolder);
			
			TreeSynchronizer.RaiseNewFolderCreated(widgetVideoPanelsTreeFolder, this);
		}

		public void UnpinPanel(TelreRex.Client.SDK.VideoPanel videoPanel)
		{
			// Finds the view model by reference equality, not by ID as IsMatch does. An unknown
			// panel does nothing.
			var panelViewModel = _allPanelsViewModels.FirstOrDefault(v => v.VideoPanel == videoPanel);
			if (panelViewModel == null)
			{
				return;
			}

			Widget.RemoveFavorite(videoPanel);
			panelViewModel.IsFavorite = false;
		}

		public void PinPanel(TelreRex.Client.SDK.VideoPanel videoPanel)
		{
			var panelViewModel = _allPanelsViewModels.FirstOrDefault(v => v.VideoPanel == videoPanel);
			if (panelViewModel == null)
			{
				return;
			}

			Widget.AddFavorite(videoPanel);
			panelViewModel.IsFavorite = true;
		}

		public bool CanAddFavorite(TelreRex.Client.SDK.VideoPanel videoPanel)
		{
			return Widget.CanAddFavorite(videoPanel);
		}

		public void CopyVideoPanel(TelreRex.Client.SDK.VideoPanel videoPanel)
		{
			var newVideoPanel = videoPanel.Clone();
			// A fresh Hierarchy built from the source's path places the copy in the same folder as
			// the original.
			newVideoPanel.Hierarchy = new Hierarchy(videoPanel.Hierarchy.Path);
			var newVideoPanelName = Global.Language.Copy + " - " + newVideoPanel.Name;
			var uniqueName = UniqueNameHelper.GetUniqueName(VideoPanelService.VideoPanels.Select(v => v.Name).ToList(), newVideoPanelName);
			newVideoPanel.Name = uniqueName;
			// If the service reports the copy as added right after the original, the Add handler
			// places it directly after the original in the tree.
			VideoPanelService.AddVideoPanelNextTo(videoPanel, newVideoPanel);
			Widget.SelectedVideoPanelID = newVideoPanel.ID;
		}

		public void RemoveVideoPanel(TelreRex.Client.SDK.VideoPanel videoPanel)
		{
			VideoPanelService.RemoveVideoPanel(videoPanel);
		}

		/// <summary>
		/// Only trees other than the one that saved the positions rebuild; the saving tree already
		/// shows the new order.
		/// </summary>
		private void TreeSynchronizerOnIndexesUpdated(INodeWithParent rootObject)
		{
			if (rootObject != this)
			{
				ResetTree();
			}
		}

		private void TreeSynchronizerOnTreeChanged(INodeWithParent rootObject)
		{
			if (rootObject == this)
			{
				// Positions are numbered depth-first across folders: a root of [A, folder[B, C],
				// D] gives A 0, B 1, C 2 and D 3.
				var index = 0;
				SavePanelsPositions(TreeItems, ref index);
				TreeSynchronizer.RaiseIndexesUpdated(this);
			}
		}

		private void ResetTree()
		{
			ClearTree();
			ConstructTree();
		}

		/// <summary>
		/// Items are disposed before the lists are cleared, so each one detaches from its model's
		/// change event.
		/// </summary>
		private void ClearTree()
		{
			foreach (var vm in _allPanelsViewModels)
			{
				vm.Dispose();
			}

			_allPanelsViewModels.Clear();
			TreeItemsInternal.Clear();
		}

		private void SavePanelsPositions(ICollection<WidgetVideoPanelsTreeItemViewModel> collection, ref int currentIndex)
		{
			foreach (var view in collection)
			{
				if (view is WidgetVideoPanelsTreeFolder folderView)
				{
					SavePanelsPositions(folderView.SubElements, ref currentIndex);
				}

				if (view is VideoPanelItemViewModel videoPanelView)
				{
					var panel = videoPanelView.VideoPanel;
					VideoPanelService.MoveVideoPanel(panel, currentIndex);
					currentIndex++;
				}
			}
		}

		private void TreeSynchronizerOnNewFolderCreated(WidgetVideoPanelsTreeFolder folderViewModel, INodeWithParent root)
		{
		}

		/// <summary>
		/// Unsubscribes from the service collection and the synchronizer, then disposes all items
		/// through ClearTree.
		/// </summary>
		public void Dispose()
		{
			_videoPanelsWrapper.CollectionChanged -= VideoPanels_CollectionChanged;
			_videoPanelsWrapper.UnsubscribeFromAllEvents();

			TreeSynchronizer.TreeChanged -= TreeSynchronizerOnTreeChanged;
			TreeSynchronizer.IndexesUpdated -= TreeSynchronizerOnIndexesUpdated;
			TreeSynchronizer.NewFolderCreated -= TreeSynchronizerOnNewFolderCreated;
			ClearTree();
		}
		
		/// <summary>
		/// As the root node, the tree has no name and no parent. Top-level folder and panel items
		/// point to it as their Parent.
		/// </summary>
		string INodeWithParent.Name => null;

		INodeWithParent INodeWithParent.Parent => null;				
	}
}
