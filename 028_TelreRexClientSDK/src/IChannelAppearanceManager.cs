using System;
using System.Collections.Immutable;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Enterprise.Domain.Shared;

namespace TelreRex.Client.SDK;

/// <summary>
/// How a channel tile is shown.
/// </summary>
public enum AvailabilityAppearanceDescription
{
    Unavailable,
    Available,
    Recording,
    Error
}

/// <summary>
/// Appearance state of a channel; AppearanceChanged fires when it changes.
/// </summary>
public interface IChannelAppearanceManager: IDisposable
{
    AvailabilityAppearanceDescription AvailabilityAppearance { get; }
    bool HasChannelVisibility { get; }
    bool IsOnlyBackupStreamAvailable { get; }
    /// <summary>
    /// Raised with the new icon and colour when they change on the server.
    /// </summary>
    event EventHandler<ChannelAppearance> AppearanceChanged;
    ChannelAppearance GetAppearance();
    /// <summary>
    /// Stores the icon and colour on the server.
    /// </summary>
    void SetAppearance(ChannelAppearance appearance);
    void ResetAppearance();
    Task SwitchToCompatModeIfNeeded(CancellationToken cancellationToken);
    /// <summary>
    /// Shows text on the channel for the given number of seconds.
    /// </summary>
    Task ShowText(uint seconds, string text, ChannelPlacement placement, ChannelColor color);
}

/// <summary>
/// Marked geo region of channels.
/// </summary>
public interface IChannelGeoRegions : IMarked;
