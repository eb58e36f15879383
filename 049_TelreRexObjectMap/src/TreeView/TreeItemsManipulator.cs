namespace TelreRex.Client.Controls.TreeView
{
	/// <summary>
	/// Walks a tree of folders and content, depth first, folders before their items.
	/// </summary>
	public static class TreeItemsManipulator
	{
		public static IEnumerable<TreeItem> GetAllItem(IEnumerable<TreeItem> items)
		{
			foreach (var item in items)
			{
				yield return item;
				if (item is TreeFolder folder)
					foreach (var subItem in GetAllItem(folder.SubElements))
						yield return subItem;
			}
		}

		public static IEnumerable<TreeFolder> GetAllFolder(IEnumerable<TreeItem> items) => GetAllItem(items).OfType<TreeFolder>();

		public static IEnumerable<TreeContent> GetAllContent(IEnumerable<TreeItem> items) => GetAllItem(items).OfType<TreeContent>().Distinct();

		public static IEnumerable<TreeItem> GetCheckedTreeItems(IEnumerable<TreeItem> items) => GetAllItem(items).Where(x => x.IsChecked);

		public static bool ExistCheckedTreeContent(IEnumerable<TreeItem> items) => GetCheckedTreeItems(items).OfType<TreeContent>().Any();
	}
}
