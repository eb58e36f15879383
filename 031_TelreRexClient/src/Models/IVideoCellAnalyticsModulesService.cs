using TelreRex.Client.SDK;

namespace TelreRex.Client.Models;

/// <summary>
/// Which analytics modules each video cell shows over its video (VideoCellAnalyticsModulesService).
/// </summary>
public interface IVideoCellAnalyticsModulesService
{
    event EventHandler<AnalyticsModuleEventArgs>? AddedModule;

    event EventHandler<AnalyticsModuleEventArgs>? RemovedModule;

    IReadOnlyList<AnalyticsModule> GetAnalyticsModule(string cellID);

    void AddModuleOnCell(AnalyticsModule module, string cellID);

    void DeleteModuleOnCell(AnalyticsModule module, string cellID);
}
