using TelreRex.Enterprise.Domain.Shared;

namespace TelreRex.Client.SDK;

/// <summary>
/// The appearance of a channel whose server tells nothing of it: available and visible, and it
/// never changes, keeps no icon or colour; text on it is not shown.
/// </summary>
public sealed class NullChannelAppearanceManager : IChannelAppearanceManager
{
    public static NullChannelAppearanceManager Instance { get; } = new();

    private NullChannelAppearanceManager()
    {
    }

    public AvailabilityAppearanceDescription AvailabilityAppearance => AvailabilityAppearanceDescription.Available;

    public bool HasChannelVisibility => true;

    public bool IsOnlyBackupStreamAvailable => false;

    public event EventHandler<ChannelAppearance> AppearanceChanged
    {
        add { }
        remove { }
    }

    public ChannelAppearance GetAppearance() => new(System.Drawing.Color.Transparent, -1);

    public void SetAppearance(ChannelAppearance appearance)
    {
    }

    public void ResetAppearance()
    {
    }

    public Task SwitchToCompatModeIfNeeded(CancellationToken cancellationToken) => Task.CompletedTask;

    public Task ShowText(uint seconds, string text, ChannelPlacement placement, ChannelColor color) => Task.CompletedTask;

    public void Dispose()
    {
    }
}
