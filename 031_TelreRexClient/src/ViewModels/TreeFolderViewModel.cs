namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// A folder of the channel tree, one level of the channels' hierarchy paths. StateInfo is what a
    /// folder hands on when it is dragged or its command is run.
    /// </summary>
    public class TreeFolderViewModel : TreeObjectViewModel
    {
        public TreeFolderViewModel(string name)
        {
            Name = name;
        }

        public override string Name { get; }

        public FolderStateInfo StateInfo => new FolderStateInfo(this);
    }
}
