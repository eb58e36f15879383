using System.Runtime.Serialization;

namespace TelreRex.Client.Controls.TreeView
{
	/// <summary>
	/// A leaf of the tree that stands for one piece of content (ContentID names it; Content is the
	/// object itself, set by the tree's owner).
	/// </summary>
	[DataContract(Namespace = "", Name = "TreeContent")]
	public class TreeContent : TreeItem
	{
		public TreeContent(string contentID, string name, object content) : base(contentID, name)
		{
			Content = content;
		}

		public string ContentID => ID;

		public object Content { get; set; }
	}
}
