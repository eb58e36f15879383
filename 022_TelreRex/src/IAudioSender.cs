/*
 * Sends audio bytes asynchronously for a described stream; the internal variant also reports
 * whether saving audio is required.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex {
	public interface IAudioSender : IDisposable {
		AudioStreamDescription AudioStreamDescription { get; }

		Task SendAudioAsync(byte[] data, CancellationToken cancellationToken);
	}

	internal interface IAudioSenderInternal : IAudioSender {
		bool IsSaveAudioRequired { get; }
	}
}
