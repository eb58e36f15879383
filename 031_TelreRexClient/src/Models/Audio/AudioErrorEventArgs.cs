/*
 * Event data for an audio error: a message, which the constructor refuses to be null, and the
 * NeedInteraction flag, stored as given.
 */
using System;
using JetBrains.Annotations;

namespace TelreRex.Client.Models.Audio
{
    public sealed class AudioErrorEventArgs : EventArgs
    {
        [NotNull] public string Message { get; }
        public bool NeedInteraction { get; }

        public AudioErrorEventArgs([NotNull] string message, bool needInteraction)
        {
            Message = message ?? throw new ArgumentNullException(nameof(message));
            NeedInteraction = needInteraction;
        }
    }
}
