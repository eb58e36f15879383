using TelreRex.Client.SDK;
using TelreRex.Enterprise.Domain.Shared;

namespace TelreRex.AnalyticsServer;

/// <summary>
/// An analytics channel is always shown as available; it has no backup stream, no compatibility
/// mode and no text overlay of the server.
/// </summary>
internal sealed class NullChannelAppearanceManager : IChannelAppearanceManager
{
    public static NullChannelAppearanceManager Instance { get; } = new();

    public AvailabilityAppearanceDescription AvailabilityAppearance => AvailabilityAppearanceDescription.Available;

    public bool HasChannelVisibility => true;

    public bool IsOnlyBackupStreamAvailable => false;

    public event Action AppearanceChanged
    {
        add { }
        remove { }
    }

    public Task SwitchToCompatModeIfNeeded(CancellationToken cancellationToken) => Task.CompletedTask;

    public Task ShowText(uint seconds, string text, ChannelPlacement placement, ChannelColor color) => Task.CompletedTask;

    public void Dispose()
    {
    }
}
