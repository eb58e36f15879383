/*
 * Exposes a realtime channel subscription as an audio source. The owning processing pushes packets
 * in through NewPacket, which raises NewAudioPacket. The requesting flag and frame validity are
 * delegated to the subscription.
 */
using System;
using TelreRex.Client.SDK;
using TelreRex.Play.Audio;
using TelreRex.Play.Video;

namespace TelreRex.Client.Models;

public class RealtimeAudioProvider : IAudioProvider
{
	public RealtimeAudioProvider(IChannelInteraction subscription)
	{
		_subscription = subscription;
	}

	public event EventHandler<IAudioMessage> NewAudioPacket;

	public DateTime LastVideoFrameTimestamp { get; set; }

	public bool IsRequestingAudio
	{
		get => _subscription.IsRequestingAudio;
		set => _subscription.IsRequestingAudio = value;
	}

	public IPlayStateProvider Synchronizer { get; set; } = new EmptyPlayStateProvider();

	/// <summary>
	/// Each call builds a new pipeline with its own decoder adapter.
	/// </summary>
	public AudioPipelineBase CreatePipeline()
	{
		return new RealtimeAudioPipeline(this, new SmartAudioDecoderAdapter());
	}

	/// <summary>
	/// Throws InvalidCastException if the frame is not a ChannelMessage.
	/// </summary>
	bool IAudioProvider.IsFrameValid(IAudioMessage audioFrame)
	{
		return _subscription.IsMessageValid((ChannelMessage)audioFrame);
	}

	public void NewPacket(AudioMessage audioPacket)
	{
		NewAudioPacket?.Invoke(this, audioPacket);
	}

	private readonly IChannelInteraction _subscription;
}
