using System;
using System.Collections.Generic;
using System.Linq;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// A channel found by the tree's search, with the folders above it from the root down.
    /// </summary>
    public class SearchResultViewModel
    {
        public SearchResultViewModel(TreeChannelViewModel item, IReadOnlyList<TreeFolderViewModel> parents)
        {
            Item = item ?? throw new ArgumentNullException(nameof(item));
            Parents = parents ?? Array.Empty<TreeFolderViewModel>();
        }

        public TreeChannelViewModel Item { get; }

        public IReadOnlyList<TreeFolderViewModel> Parents { get; }

        public string Name => Item.Name;

        public string Path => string.Join(" / ", Parents.Select(x => x.Name));

        public override string ToString() => Name;
    }
}
