/*
 * Manages an observable, indexed list of video panels: add one, add one beside a neighbour,
 * remove, move to an index, or find by id.
 */
using System.Collections.ObjectModel;

namespace TelreRex.Client.SDK;

public interface IVideoPanelService {
    ReadOnlyObservableCollection<VideoPanel> VideoPanels { get; }
    bool AddVideoPanel(VideoPanel videoPanel);
    bool AddVideoPanelNextTo(VideoPanel neighbour, VideoPanel videoPanel);
    bool RemoveVideoPanel(VideoPanel videoPanel);
    bool MoveVideoPanel(VideoPanel videoPanel, int newIndex);
    VideoPanel? Find(string videoPanelID);
}
