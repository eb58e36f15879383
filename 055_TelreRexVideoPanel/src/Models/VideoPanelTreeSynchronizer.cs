using TelreRex.UICommon.Behavior;
using TelreRex.VideoPanel.ViewModels;

namespace TelreRex.VideoPanel
{
    /// <summary>
    /// Keeps the panel trees of all video-panel widgets alike: a tree that changes its folders or
    /// order tells the others, which rebuild from it.
    /// </summary>
    public class VideoPanelTreeSynchronizer
    {
        public event Action<INodeWithParent> TreeChanged;

        public event Action<INodeWithParent> IndexesUpdated;

        internal event Action<WidgetVideoPanelsTreeFolder, INodeWithParent> NewFolderCreated;

        public void RaiseTreeChanged(INodeWithParent rootObject) => TreeChanged?.Invoke(rootObject);

        public void RaiseIndexesUpdated(INodeWithParent rootObject) => IndexesUpdated?.Invoke(rootObject);

        internal void RaiseNewFolderCreated(WidgetVideoPanelsTreeFolder folder, INodeWithParent rootObject) =>
            NewFolderCreated?.Invoke(folder, rootObject);
    }
}
