/*
 * Opens an archive stream connection either directly to a host with credentials or through a
 * platform middleware client. It then waits for the first video packet, and optionally an audio
 * packet, to learn the codecs and frame parameters. Both public methods end in one shared step.
 * That step either returns the open connection with its source parameters or disposes the
 * connection and throws.
 */
using FFmpeg.AutoGen;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using TelreRex.Exporter.Codec.Models;
using TelreRex.Exporter.Codec.Utils;
using TelreRex.Exporter.Core;
using TelreRex.Exporter.Services;
using System.Text.Json;

namespace TelreRex.Exporter.ArchiveSource;

internal sealed class ArchiveConnectionFactory
{
	private readonly IHttpClientFactory _httpClientFactory;
	private readonly ILogger<ArchiveConnectionFactory> _logger;
	private readonly IOptions<JsonSerializerOptions> _jsonSerializerOptions;

	public ArchiveConnectionFactory(
		IHttpClientFactory httpClientFactory,
		ILogger<ArchiveConnectionFactory> logger,
		IOptions<JsonSerializerOptions> jsonSerializerOptions)
	{
		_httpClientFactory = httpClientFactory;
		_logger = logger;
		_jsonSerializerOptions = jsonSerializerOptions;
	}

	/// <summary>
	/// On success the returned connection stays open, and the caller is responsible for disposing
	/// it.
	/// </summary>
	public async Task<(ArchiveConnection Source, SourceParameter Parameters)> CreateDirectConnection(ArchiveDirectConnectionParameters parameters, CancellationToken token)
	{
		var source = await ArchiveConnection.ConnectAsync(
			_logger,
			parameters.Host,
			parameters.Port,
			parameters.Channel,
			parameters.User,
			parameters.Password,
			parameters.StartPosition,
			parameters.EndPosition,
			parameters.WithAudio,
			parameters.ForceFlush,
			token);
		
		return await Create(source, parameters, token);
	}
	
	public async Task<(ArchiveConnection Source, SourceParameter Parameters)> CreatePlatformConnection(ArchivePlatformConnectionParameters parameters, CancellationToken token)
	{
		using var httpClient = _httpClientFactory.CreateClient($"{parameters.PlatformUri}_{parameters.Inn}");
		httpClient.BaseAddress = parameters.PlatformUri;
		// Each request made through this client is limited to ten seconds.
		httpClient.Timeout = TimeSpan.FromSeconds(10);
		
		var middlewareClient = new MiddlewareClient(httpClient, _jsonSerializerOptions.Value, new MiddlewareClientOptions(parameters.PlatformJwt));
		
		var source =  await ArchiveConnection.ConnectAsync(
			_logger,
			middlewareClient,
			parameters.Host,
			parameters.Port,
			parameters.Inn,
			parameters.Channel,
			parameters.StartPosition,
			parameters.EndPosition,
			parameters.WithAudio,
			parameters.ForceFlush,
			token);
		
		return await Create(source, parameters, token);
	}
	
	private static async Task<(ArchiveConnection Source, SourceParameter Parameters)> Create(
		ArchiveConnection source,
		IArchiveConnectionParameters parameters,
		CancellationToken token)
	{
		// Bounds the wait for the first video packet to ten seconds, in addition to the caller's
		// token.
		using var waiTimeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));

		try
		{
			using var linked = CancellationTokenSource.CreateLinkedTokenSource(token, waiTimeout.Token);
			var videoPacketMessage = await source.WaiFirstVideoPacket(linked.Token);
			
			StreamHelper.GrabStreamProperties(videoPacketMessage, out var videoCodec, out var frameParameter);

			// Only the caller's token is passed here, not the ten-second video limit. The audio
			// lookup applies its own two-second limit.
			var (audioParameter, audioCodec) = await GetAudioParameters(parameters.WithAudio, token, source);

			// A non-positive average frame rate from the source falls back to 25, so a reported 0
			// gives 25.0.
			var avgFps = source.AvgFps > 0 ? source.AvgFps : 25.0;
			var sourceParameter = new SourceParameter(source.ChannelName, frameParameter, videoCodec, audioParameter, audioCodec, avgFps);
			
			return (source, sourceParameter);
		}
		catch (Exception ex)
		{
			// Any failure, including the ten-second timeout, disposes the connection. Only a
			// cancelled caller token becomes an OperationCanceledException; a timeout alone
			// becomes a general error.
			source.Dispose();

			if (token.IsCancellationRequested)
				throw new OperationCanceledException(ex.Message, token);

			throw new Exception("Error receiving frames for the specified period");
		}
	}
	
	/// <summary>
	/// Returns a null parameter and the default codec id in three cases: audio is off, no audio
	/// packet arrives within two seconds, or the packet is null.
	/// </summary>
	private static async Task<(AudioParameter? Parameter, AVCodecID CodecId)> GetAudioParameters(bool withAudio, CancellationToken token, ArchiveConnection source)
	{
		AudioParameter? audioParameter = null;
		AVCodecID audioCodec = default;

		if (withAudio)
		{
			// It is not guaranteed that the entire set of messages contains at least a single audio frame
			// but the stream has an audio stream, so a companion timeout is needed.
			using var waiAudioTimeout = new CancellationTokenSource(TimeSpan.FromSeconds(2));
			// Cancellation from either the two-second limit or the caller's token is swallowed
			// here, which leaves the result without audio.
			try
			{
				using var linked = CancellationTokenSource.CreateLinkedTokenSource(token, waiAudioTimeout.Token);
				var frameMessage = await source.WaiFirstAudioPacket(linked.Token);
				if (frameMessage is not null)
				{
					StreamHelper.GrabStreamProperties(frameMessage, out audioCodec, out audioParameter);
				}
			}
			catch (OperationCanceledException)
			{
			}
		}
		
		return (audioParameter, audioCodec);
	}
}
