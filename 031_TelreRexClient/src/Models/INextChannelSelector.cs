namespace TelreRex.Client.Models;

/// <summary>
/// Picks the archive channel whose frame is shown next (forward, backward or paused).
/// </summary>
internal interface INextChannelSelector : INextChannelSelector<ArchiveProcessing>;
