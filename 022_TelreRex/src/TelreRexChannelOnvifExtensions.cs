using TelreRex.IPCamsDesc;
using TelreRex.ptz;

namespace TelreRex;

/// <summary>
/// What a channel's ONVIF camera is, as the configurator asks it.
/// </summary>
public static class TelreRexChannelOnvifExtensions
{
	/// <summary>
	/// Whether the channel's PTZ goes the ONVIF route.
	/// </summary>
	public static bool IsPPtzKindOfOnvif(this TelreRexChannel channel) => channel.Ptz.IPPtz.IsIPPtzKindOfOnvif(channel.MediaType);

	/// <summary>
	/// Whether the channel takes its stream from an ONVIF camera.
	/// </summary>
	public static bool IsOnvif(this TelreRexChannel channel) => ((IPCamMediaType)channel.MediaType).IsOnvif();

	/// <summary>
	/// The camera's presets, by name and token, read over the channel's ONVIF PTZ session.
	/// </summary>
	public static async Task<IReadOnlyList<OnvifPrepositionTokenDescriptor>> GetOnvifPrepositionTokensAsync(this TelreRexChannel channel, Action<string> trace, CancellationToken cancellationToken)
	{
		cancellationToken.ThrowIfCancellationRequested();
		using var session = new DominationOnvifPtzSession(channel, trace);
		return await session.GetPrepositionsTokensAsync().ConfigureAwait(false);
	}
}
