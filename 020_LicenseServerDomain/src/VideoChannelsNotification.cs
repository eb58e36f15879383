/*
 * Immutable record pairing a video server identifier with its channel count and a demo flag.
 */
using TelreRex.Enterprise.Domain.Shared;

namespace LicenseServer.Domain;

public record VideoChannelsNotification(VideoServerId ServerId, uint ChannelsCount, bool IsDemo);
