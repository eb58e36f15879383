/*
 * Hot swap drive control: enable or disable a disk by index, and fetch disk states asynchronously.
 */
namespace TelreRex.Configurator.SDK.Models.Servers;

public interface IHotSwapService
{
    int CaseId { get; }
    int HotSwapDrivesCount { get; }
    int MptNum { get; }
    void Enable(int diskIndex);
    void Disable(int diskIndex);

    Task<DisksStates> GetDisksStatesAsync(CancellationToken cancellationToken);
}
