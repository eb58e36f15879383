/*
 * Native muxer results matched by number; Success is zero.
 */
namespace TelreRex.Codec.Interop
{
    public enum MuxerError
    {
        Success,
        MuxerTypeNotSet,
        MuxerOpenError,
        MustOpenBeforeError,
        WriteHeadersError,
        WriteDataError
    }
}
