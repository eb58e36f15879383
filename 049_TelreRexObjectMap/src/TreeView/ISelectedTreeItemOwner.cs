namespace TelreRex.Client.Controls.TreeView
{
	/// <summary>
	/// A view model that a tree shows with one selected item.
	/// </summary>
	public interface ISelectedTreeItemOwner
	{
		TreeItem SelectedItem { get; set; }
	}
}
