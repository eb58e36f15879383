/*
 * Native open results, matched by number, so member order matters.
 */
namespace TelreRex.Codec.Interop
{
    internal enum DecoderError
    {
        NoErrors,
        FindDecoder,
        AllocContext,
        CodecOpen
    }
}
