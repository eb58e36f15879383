/*
 * An exception carrying a file-playback error code. The code's integer value is passed to
 * CodecException and also kept as the typed Error property.
 */
using System;

namespace TelreRex.Codec
{
    public class VideoPlayerException : CodecException
    {
        // ReSharper disable once InconsistentNaming
        public enum FileCodeError
        {
            NoErrors = 0,
            FindDecoder = 1,
            FindStream = 2,
            AllocPacket = 3,
            DecodePacket = 4,
            EndFile = 5,
            InvalidData = 6,
            // ConfigGUI's (012) names: a file the demuxer finds no video in, and one whose timestamps it can't follow.
            FILE_APPEAR_NOT_TO_BE_A_VIDEO = InvalidData,
            /// <summary>
            /// It has its own value 7, unlike the alias above, which shares 6 with InvalidData.
            /// </summary>
            FILE_TIMESTAMPS_ARE_BROKEN = 7,
        }

        public VideoPlayerException.FileCodeError Error { get; }

        /// <summary>
        /// Without a message, the enum name becomes the message. For value 6 that name may be
        /// either InvalidData or its alias, since both share the value.
        /// </summary>
        public VideoPlayerException(FileCodeError exportError) : base((int)exportError, exportError.ToString())
        {
            Error = exportError;
        }

        public VideoPlayerException(FileCodeError exportError, string message) : base((int)exportError, message)
        {
            Error = exportError;
        }

        public VideoPlayerException(FileCodeError exportError, string message, Exception inner) : base((int)exportError, message, inner)
        {
            Error = exportError;
        }
    }
}
