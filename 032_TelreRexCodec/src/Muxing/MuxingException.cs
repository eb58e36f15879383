/*
 * Carries a MuxerError as a CodecException, passing its numeric value to the base; the
 * one-argument form uses the enum name as the message.
 */
using System;

using TelreRex.Codec.Interop;

namespace TelreRex.Codec.Muxing
{
    public class MuxingException : CodecException
    {
        public MuxingException(MuxerError muxerError)
            : base((int)muxerError, muxerError.ToString()) { }

        public MuxingException(MuxerError muxerError, string message)
            : base((int)muxerError, message) { }

        public MuxingException(MuxerError muxerError, string message, Exception inner)
            : base((int)muxerError, message, inner) { }
    }
}
