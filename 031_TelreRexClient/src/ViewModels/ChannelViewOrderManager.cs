/*
 * Orders tree items so that folders come before all other items; two folders compare as equal, and
 * only pairs of non-folders fall through to the default order.
 */
using TelreRex.Client.VirtualTree.ViewCollections;
using TelreRex.Client.VirtualTree.ViewCollections.Managers;

namespace TelreRex.Client.ViewModels;

/// <inheritdoc />
public class ChannelViewOrderManager : DefaultOrderManager<TreeObjectViewModel>
{
    /// <inheritdoc />
    public override int Compare(TreeObjectViewModel left, TreeObjectViewModel rigth)
    {
        if (left is TreeFolderViewModel && rigth is TreeFolderViewModel)
        {
            return 0;
        }

        if (left is TreeFolderViewModel && !(rigth is TreeFolderViewModel))
        {
            return -1;
        }

        // For example, a channel compared with a folder gives 1, so the folder sorts first.
        if (!(left is TreeFolderViewModel) && rigth is TreeFolderViewModel)
        {
            return 1;
        }

        return base.Compare(left, rigth);
    }
}
