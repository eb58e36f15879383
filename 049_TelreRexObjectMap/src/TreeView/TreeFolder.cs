using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace TelreRex.Client.Controls.TreeView
{
	/// <summary>
	/// A folder of the tree: its items, folders and content.
	/// </summary>
	[DataContract(Namespace = "", Name = "TreeFolder")]
	public class TreeFolder : TreeItem
	{
		[DataMember(Name = "SubElements")]
		private ObservableCollection<TreeItem> _subElements = new();

		public TreeFolder(string name) : base(Guid.NewGuid().ToString(), name)
		{
		}

		[OnDeserialized]
		private void OnDeserialized(StreamingContext context) => _subElements ??= new();

		public ObservableCollection<TreeItem> SubElements => _subElements;
	}
}
