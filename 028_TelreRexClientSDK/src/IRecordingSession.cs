/*
 * Sends audio bytes asynchronously and reports the audio stream description; a channel's
 * StartRecordingSession returns it.
 */
namespace TelreRex.Client.SDK;

using System;
using System.Threading;
using System.Threading.Tasks;

public interface IRecordingSession : IDisposable
{
    Task SendAudioAsync(byte[] data, CancellationToken cancellationToken);
    AudioStreamDescription GetAudioDescription();
}
