/*
 * Converts one AudioMessage into a sequence of byte arrays rather than a single buffer.
 */
using System.Collections.Generic;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models.AudioRecording
{
    public interface IAudioConverter
    {
        IEnumerable<byte[]> Convert(AudioMessage msg);
    }
}
