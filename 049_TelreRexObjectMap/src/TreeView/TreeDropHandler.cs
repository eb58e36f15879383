using System.Collections.ObjectModel;
using System.Windows;
using GongSolutions.Wpf.DragDrop;

namespace TelreRex.Client.Controls.TreeView
{
	/// <summary>
	/// Moves a dragged tree item into the folder it is dropped on (which then opens), or to the
	/// top level when it is dropped beside the items; a folder never goes into itself or below.
	/// </summary>
	public class TreeDropHandler : IDropTarget
	{
		private readonly ITreeManipulator _tree;
		private readonly ObservableCollection<string> _expandedFoldersID;

		public TreeDropHandler(ITreeManipulator tree, ObservableCollection<string> expandedFoldersID)
		{
			_tree = tree ?? throw new ArgumentNullException(nameof(tree));
			_expandedFoldersID = expandedFoldersID;
		}

		private static TreeFolder TargetFolder(IDropInfo dropInfo) => dropInfo.TargetItem switch
		{
			TreeFolder folder => folder,
			TreeItem item => item.Parent,
			_ => null
		};

		private static bool CanMove(TreeItem item, TreeFolder target)
		{
			if (item is null || item == target)
				return false;
			for (var folder = target; folder != null; folder = folder.Parent)
				if (folder == item)
					return false;
			return item.Parent != target;
		}

		public void DragOver(IDropInfo dropInfo)
		{
			dropInfo.Effects = CanMove(dropInfo.Data as TreeItem, TargetFolder(dropInfo)) ? DragDropEffects.Move : DragDropEffects.None;
		}

		public void Drop(IDropInfo dropInfo)
		{
			var item = dropInfo.Data as TreeItem;
			var target = TargetFolder(dropInfo);
			if (!CanMove(item, target))
				return;

			(item.Parent?.SubElements ?? _tree.TreeItems).Remove(item);
			(target?.SubElements ?? _tree.TreeItems).Add(item);
			item.Parent = target;

			if (target != null && _expandedFoldersID != null && !_expandedFoldersID.Contains(target.ID))
				_expandedFoldersID.Add(target.ID);
		}
	}
}
