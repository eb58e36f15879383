/*
 * Wraps an audio sender as a recording session: audio data goes straight to it, and its stream
 * description is copied into the SDK's description type. Disposing the session disposes the
 * sender.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Client.SDK;

namespace TelreRex.IntegrationV1.Channel;

public sealed class DominationRecordingSession : IRecordingSession
{
	private IAudioSender AudioSender { get; }

	public DominationRecordingSession(IAudioSender audioSender)
	{
		AudioSender = audioSender ?? throw new ArgumentNullException(nameof(audioSender));
	}

	/// <inheritdoc />
	public Task SendAudioAsync(byte[] data, CancellationToken cancellationToken)
	{
		return AudioSender.SendAudioAsync(data, cancellationToken);
	}

	/// <inheritdoc />
	public TelreRex.Client.SDK.AudioStreamDescription GetAudioDescription()
	{
		var internalDescr = AudioSender.AudioStreamDescription;
		// All fields copy across unchanged except the codec, which goes through ToCodecType to
		// become the SDK's codec value.
		var description = new TelreRex.Client.SDK.AudioStreamDescription
		{
			Channels = internalDescr.Channels,
			AudioCodec = internalDescr.AudioCodec.ToCodecType(),
			BitsPerSample = internalDescr.BitsPerSample,
			DataAlignment = internalDescr.DataAlignment,
			SampleRate = internalDescr.SampleRate
		};

		return description;
	}

	public void Dispose()
	{
		AudioSender.Dispose();
	}
}
