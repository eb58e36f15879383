/*
 * Exposes a read-only observable list of workspaces. Workspaces can be looked up by name,
 * found-or-created, added as new, or removed, and removal returns a bool result.
 */
using Catel.MVVM;
using Catel.Runtime.Serialization.Xml;
using System.Collections.ObjectModel;

namespace TelreRex.Client.SDK
{
    public interface IWorkspaceService
    {
        ReadOnlyObservableCollection<Workspace> Workspaces { get; }

        Workspace FindOrCreateWorkspace(string name);

        Workspace FindWorkspace(string name);

        Workspace AddNewWorkspace();

        bool RemoveWorkspace(Workspace workspace);
    }
}
