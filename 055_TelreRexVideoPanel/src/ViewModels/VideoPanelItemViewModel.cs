/*
 * Wraps one video panel model as a draggable leaf of the panel tree. It keeps the item's display
 * name and the model's name in step in both directions, and writes the panel's folder path back
 * into the model from its parent folder. Dropping it onto, before or after other nodes makes the
 * shared synchronizer re-save positions from the tree root. The item must be disposed to detach it
 * from the model's change event.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using TelreRex.Client.Helpers;
using TelreRex.Client.Localization;
using TelreRex.Client.SDK;
using TelreRex.UICommon;
using TelreRex.UICommon.Behavior;

namespace TelreRex.VideoPanel.ViewModels
{
	class VideoPanelItemViewModel: WidgetVideoPanelsTreeItemViewModel
	{
		private bool _isFavorite;

		public bool IsFavorite
		{
			get => _isFavorite;
			set => SetProperty(ref _isFavorite, value);
		}
        
		public TelreRex.Client.SDK.VideoPanel VideoPanel { get; }

		public DragSourceBase<VideoPanelItemViewModel> DragSource { get; }

		private VideoPanelTreeSynchronizer VideoPanelTreeSynchronizer { get; }

		private IVideoPanelService VideoPanelService { get; }

		public VideoPanelItemViewModel(TelreRex.Client.SDK.VideoPanel videoPanel, VideoPanelTreeSynchronizer videoPanelTreeSynchronizer, IVideoPanelService videoPanelService)
			:base(videoPanel.Name)
		{
			this.VideoPanel = videoPanel ?? throw new ArgumentNullException("videoPanel");
			this.VideoPanelTreeSynchronizer = videoPanelTreeSynchronizer ?? throw new ArgumentNullException("videoPanelTreeSynchronizer");
			VideoPanelService = videoPanelService ?? throw new ArgumentNullException("videoPanelService");

			DragSource = new DragSource<VideoPanelItemViewModel>(this)
			             {
				             Effects = DragDropEffects.Copy | DragDropEffects.Move,
			             };

			this.VideoPanel.PropertyChanged += VideoPanel_PropertyChanged;
		}

		/// <summary>
		/// True when no cell has a marker or any glyphs. With zero cells, All returns true, so a
		/// panel with no cells counts as empty.
		/// </summary>
		public bool CheckIfAllCellsEmpty()
		{
			return VideoPanel.Cells.All(c => c.Marker == null && c.Glyphs.Count == 0);
		}

		/// <summary>
		/// Pushes a name edit made in the tree into the model. VideoPanel_PropertyChanged does the
		/// reverse, so a rename on either side reaches the other.
		/// </summary>
		protected override void OnPropertyChanged(string propertyName)
		{
			base.OnPropertyChanged(propertyName);

			if (propertyName == nameof(Name))
			{
				VideoPanel.Name = Name;
			}
		}

		private void VideoPanel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(Name))
			{
				Name = VideoPanel.Name;
			}
		}

		/// <summary>
		/// Rebuilds the model's hierarchy from the parent folder. An item directly under the tree
		/// root, or under any parent that is not a folder, gets Hierarchy.Empty() rather than null.
		/// </summary>
		public override void UpdateHierarchy()
		{
			Hierarchy newHierarchy = null;
			
			var widgetVideoPanelsTreeFolder = Parent as WidgetVideoPanelsTreeFolder;
			if (widgetVideoPanelsTreeFolder != null)
			{
				newHierarchy = widgetVideoPanelsTreeFolder.GetHierarchy();
			}
			VideoPanel.Hierarchy = newHierarchy ?? Hierarchy.Empty();
		}

		public override string GetUniqueName()
		{
			return UniqueNameHelper.GetUniqueName(VideoPanelService.VideoPanels.Select(v => v.Name).ToList(), Global.Language.View);
		}

		public override void Dispose()
		{
			this.VideoPanel.PropertyChanged -= VideoPanel_PropertyChanged;
			
			base.Dispose();
		}

		public override void DropAfter(WidgetVideoPanelsTreeItemViewModel node)
		{
			base.DropAfter(node);
			
			// After the base class moves the node, the tree root is handed to the synchronizer,
			// which lets the owning tree write every panel's index back to the service.
			var root = FindRootElement();
			VideoPanelTreeSynchronizer.RaiseTreeChanged(root);
		}

		public override void DropBefore(WidgetVideoPanelsTreeItemViewModel node)
		{
			base.DropBefore(node);
			
			var root = FindRootElement();
			VideoPanelTreeSynchronizer.RaiseTreeChanged(root);
		}

		public override void DropDirectlyOn(WidgetVideoPanelsTreeItemViewModel node)
		{
			base.DropDirectlyOn(node);
			
			var root = FindRootElement();
			VideoPanelTreeSynchronizer.RaiseTreeChanged(root);
		}

		/// <summary>
		/// Matches by ID, so a different instance of the same panel still matches; null never
		/// matches.
		/// </summary>
		public bool IsMatch(TelreRex.Client.SDK.VideoPanel videoPanel)
		{
			if (videoPanel == null)
			{
				return false;
			}

			return VideoPanel.ID == videoPanel.ID;
		}
	}
}
