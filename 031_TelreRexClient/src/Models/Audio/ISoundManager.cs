/*
 * Exposes a replaceable IAudioProvider decoder, with events for decoder changes, audio errors and
 * decoded PCM frames, each paired with its source AudioMessage.
 */
using System;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.Play.Audio;

namespace TelreRex.Client.Models.Audio
{
    public interface ISoundManager
    {
        event EventHandler DecoderChanged;

        event EventHandler<AudioErrorEventArgs> Error;

        event EventHandler<(AudioMessage audioMessage, byte[] pcmFrame)> 
            AudioDecoded;

        IAudioProvider Decoder { get; set; }  

        bool SystemCanSound { get; }  

        bool SkipAudio { get; set; }    
    }
}
