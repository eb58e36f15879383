using System.Collections.ObjectModel;
using TelreRex.Client.SDK;
using TelreRex.UICommon;
using static TelreRex.Client.Localization.Global;

namespace TelreRex.Client.Models;

/// <summary>
/// The workspaces of the user, kept in the user's profile and written before each save; a profile
/// without any starts with the factory's default ones.
/// </summary>
public class WorkspaceService : IWorkspaceService, IDisposable
{
    private const string SectionName = "Workspaces";

    private readonly ObservableCollection<Workspace> _workspaces;

    public WorkspaceService(IUserSettingsStorage settingsStorage, IWorkspaceFactory workspaceFactory)
    {
        SettingsStorage = settingsStorage ?? throw new ArgumentNullException(nameof(settingsStorage));
        WorkspaceFactory = workspaceFactory ?? throw new ArgumentNullException(nameof(workspaceFactory));

        var saved = SettingsStorage.Deserialize<Workspace[]>(SectionName, () => []);
        _workspaces = new ObservableCollection<Workspace>(saved.Length > 0 ? saved : WorkspaceFactory.CreateDefaultWorkspaces());
        Workspaces = new ReadOnlyObservableCollection<Workspace>(_workspaces);
        SettingsStorage.BeforeSave += SettingsStorage_BeforeSave;
    }

    private IUserSettingsStorage SettingsStorage { get; }

    private IWorkspaceFactory WorkspaceFactory { get; }

    public ReadOnlyObservableCollection<Workspace> Workspaces { get; }

    public Workspace FindOrCreateWorkspace(string name)
    {
        var workspace = FindWorkspace(name);
        if (workspace != null)
            return workspace;

        workspace = WorkspaceFactory.CreateWorkspace(name);
        _workspaces.Add(workspace);
        return workspace;
    }

    /// <summary>
    /// Null when there is no workspace of this name.
    /// </summary>
    public Workspace FindWorkspace(string name) => _workspaces.FirstOrDefault(w => w.Name == name)!;

    /// <summary>
    /// A new workspace under a name not yet taken.
    /// </summary>
    public Workspace AddNewWorkspace()
    {
        var name = UniqueNameHelper.GetUniqueName(_workspaces.Select(w => w.Name).ToArray(), Language.WorkspaceDefaultName, "{0} {1}");
        var workspace = WorkspaceFactory.CreateWorkspace(name);
        _workspaces.Add(workspace);
        return workspace;
    }

    /// <summary>
    /// The last workspace stays.
    /// </summary>
    public bool RemoveWorkspace(Workspace workspace)
    {
        if (_workspaces.Count <= 1)
            return false;

        return _workspaces.Remove(workspace);
    }

    public void Dispose()
    {
        SettingsStorage.BeforeSave -= SettingsStorage_BeforeSave;
    }

    private void SettingsStorage_BeforeSave(object? sender, EventArgs e)
    {
        SettingsStorage.Serialize(_workspaces.ToArray(), SectionName);
    }
}
