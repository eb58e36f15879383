using System.Collections.ObjectModel;

namespace TelreRex.Client.Controls.TreeView
{
	/// <summary>
	/// Owner of a tree of folders and content: its top-level items.
	/// </summary>
	public interface ITreeManipulator
	{
		ObservableCollection<TreeItem> TreeItems { get; }
	}
}
