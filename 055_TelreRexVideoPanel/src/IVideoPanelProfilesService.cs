using System.Collections.ObjectModel;
using TelreRex.Client.SDK;
using TelreRex.VideoPanel.Profile;

namespace TelreRex.VideoPanel
{
    /// <summary>
    /// Профили виджетов видеопанелей
    /// </summary>
    public interface IVideoPanelProfilesService
    {
        ObservableCollection<VideoPanelProfile> Profiles { get; }

        /// <summary>
        /// Профиль с этим ID или null
        /// </summary>
        VideoPanelProfile FindProfileByID(string profileID);

        /// <summary>
        /// Удаляет профили, чьих виджетов нет ни в одном рабочем столе
        /// </summary>
        void CheckProfiles(IEnumerable<Workspace> workspaces);
    }
}
