/*
 * Holds the user's ordered list of video panels. The list is loaded from a user settings section,
 * exposed as read-only, and written back each time the storage raises BeforeSave. All changes go
 * through the private ObservableCollection, so anyone watching VideoPanels sees them.
 */
using System.Collections.ObjectModel;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

public class VideoPanelService : NotifyObject, IVideoPanelService
{
    private const string SectionName = "VideoPanels";

    /// <summary>
    /// Wraps _videoPanels, so this service's changes show up here while callers can only read.
    /// </summary>
    public ReadOnlyObservableCollection<VideoPanel> VideoPanels { get; }
    private ISettingsStorage SettingsStorage { get; }

    private readonly ObservableCollection<VideoPanel> _videoPanels;

    public VideoPanelService(IUserSettingsStorage settingsStorage)
    {
        SettingsStorage = settingsStorage ?? throw new ArgumentNullException(nameof(settingsStorage));
        _videoPanels = new ObservableCollection<VideoPanel>(Deserialize());
        VideoPanels = new ReadOnlyObservableCollection<VideoPanel>(_videoPanels);
        SettingsStorage.BeforeSave += SettingsStorage_BeforeSave;
    }

    private IReadOnlyList<VideoPanel> Deserialize()
    {
        VideoPanel[] panels = SettingsStorage.Deserialize<VideoPanel[]>(SectionName, () => []);

        IReadOnlyList<VideoPanel> readOnlyList;
        // If nothing is stored, the five default panels are used, and they are saved at the next
        // BeforeSave.
        if (panels.Length == 0)
        {
            readOnlyList = VideoPanelFactory.CreateDefaultPanels();
        }
        else
        {
            readOnlyList = panels;
        }

        return readOnlyList;
    }

    public bool AddVideoPanel(VideoPanel videoPanel)
    {
        // A panel already in the list is rejected with false, going by VideoPanel equality.
        if (_videoPanels.Contains(videoPanel))
            return false;

        _videoPanels.Add(videoPanel);
        return true;
    }

    public bool AddVideoPanelNextTo(VideoPanel neighbour, VideoPanel videoPanel)
    {
        if (_videoPanels.Contains(videoPanel))
            return false;

        // The panel goes right after its neighbour, so a neighbour at index 1 puts the panel at
        // index 2. If the neighbour is not found, the panel is appended at the end.
        int idx = _videoPanels.IndexOf(neighbour);
        if (idx >= 0)
            _videoPanels.Insert(idx + 1, videoPanel);
        else
            _videoPanels.Add(videoPanel);

        return true;
    }


    public bool RemoveVideoPanel(VideoPanel videoPanel) => _videoPanels.Remove(videoPanel);

    /// <summary>
    /// A panel not in the list returns false. A newIndex out of range makes
    /// ObservableCollection.Move throw.
    /// </summary>
    public bool MoveVideoPanel(VideoPanel videoPanel, int newIndex)
    {
        int index = _videoPanels.IndexOf(videoPanel);
        if (index < 0) return false;
        _videoPanels.Move(index, newIndex);
        return true;
    }

    /// <summary>
    /// Returns the first panel whose ID matches, or null if none does.
    /// </summary>
    public VideoPanel? Find(string videoPanelID) =>
        _videoPanels.FirstOrDefault(panel => panel.ID == videoPanelID);

    private void SettingsStorage_BeforeSave(object? sender, EventArgs args) =>
        SettingsStorage.Serialize(VideoPanels.ToArray(), SectionName);

    public void Dispose()
    {
        SettingsStorage.BeforeSave -= SettingsStorage_BeforeSave;
    }
}
