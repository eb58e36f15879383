using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

/// <summary>
/// Makes new workspaces (027's WorkspaceFactory).
/// </summary>
public interface IWorkspaceFactory
{
    IReadOnlyList<Workspace> CreateDefaultWorkspaces();

    Workspace CreateWorkspace(string workspaceName);
}
