using System;
using System.Collections.Generic;
using System.Linq;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// A snapshot of a tree folder for drag and drop and folder commands: Items holds its channels
    /// (as IServerChannel) and its sub-folders (as FolderStateInfo), in tree order.
    /// </summary>
    public sealed class FolderStateInfo
    {
        public FolderStateInfo(TreeFolderViewModel folder)
        {
            if (folder == null)
                throw new ArgumentNullException(nameof(folder));

            Name = folder.Name;
            Items = folder.SubElements
                .Select(x => x switch
                {
                    TreeChannelViewModel channel => (object)channel.Channel,
                    TreeFolderViewModel subFolder => new FolderStateInfo(subFolder),
                    _ => null
                })
                .Where(x => x != null)
                .ToList();
        }

        public string Name { get; }

        public IReadOnlyList<object> Items { get; }

        /// <summary>
        /// Every item of the folder and of its sub-folders, each folder followed by its contents.
        /// </summary>
        public IEnumerable<object> EnumerateAll()
        {
            foreach (var item in Items)
            {
                yield return item;
                if (item is FolderStateInfo folder)
                {
                    foreach (var subItem in folder.EnumerateAll())
                        yield return subItem;
                }
            }
        }
    }
}
