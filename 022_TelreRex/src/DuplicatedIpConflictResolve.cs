/*
 * Two text signals for IP conflict handling; each reports Finished only when the whole text is
 * exactly "finish", compared case-sensitively and without trimming.
 */
using System.Runtime.Serialization.Json;
using JetBrains.Annotations;

namespace TelreRex
{
    class IpConflictResolveSignal : TextMessage
    {
        public bool Finished { get; }

        public IpConflictResolveSignal([NotNull] string text) : base(text)
        {
            Finished = text == "finish";
        }
    }

    class IpConflictCreateSignal : TextMessage
    {
        public bool Finished { get; }

        public IpConflictCreateSignal([NotNull] string text) : base(text)
        {
            Finished = text == "finish";
        }
    }
}
