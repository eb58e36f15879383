using TelreRex.Analytics.Core;
using TelreRex.Analytics.Core.Configuration;

namespace TelreRex.Analytics.Sources;

/// <summary>
/// The runtime settings of one channel that a processor updates as it runs: the anchor vector of
/// the shift detector, kept in memory.
/// </summary>
public class ChannelRuntimeSettings : IRuntimeSettingsUpdater
{
    public AnchorVector AnchorVector { get; private set; }

    public event EventHandler AnchorVectorReset;

    public void UpdateAnchorVectorWithoutNotification(AnchorVector anchorVector) => AnchorVector = anchorVector;

    public void ResetAnchorVectorWithNotification()
    {
        AnchorVector = null;
        AnchorVectorReset?.Invoke(this, EventArgs.Empty);
    }
}
