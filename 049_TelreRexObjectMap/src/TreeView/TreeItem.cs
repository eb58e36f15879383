using System.Runtime.Serialization;

namespace TelreRex.Client.Controls.TreeView
{
	/// <summary>
	/// A node of a tree of folders and content: a name, an ID, a check mark for export and its
	/// folder (null at the root).
	/// </summary>
	[DataContract(Namespace = "", Name = "TreeItem")]
	[KnownType(typeof(TreeFolder))]
	[KnownType(typeof(TreeContent))]
	public abstract class TreeItem : NotifyObject
	{
		[DataMember(Name = "ID")]
		private string _id;

		[DataMember(Name = "Name")]
		private string _name;

		private bool _isChecked;

		protected TreeItem(string id, string name)
		{
			_id = id;
			_name = name;
		}

		public string ID => _id;

		public string Name
		{
			get => _name;
			set => SetProperty(ref _name, value);
		}

		public bool IsChecked
		{
			get => _isChecked;
			set => SetProperty(ref _isChecked, value);
		}

		public TreeFolder Parent { get; set; }
	}
}
