/*
 * Holds fields of a media packet header; Timestamp is derived from TimeIndex through TimeConverter
 * on each read, and AudioPayload is just another name for the shared flag byte.
 */
using System;
using TelreRex.Utils;

namespace TelreRex
{
    internal struct MediaHeader
    {
        public int KeyFrameIndex;
        public byte SourceNumber;
        public byte Detector;
        public byte EncodingSpeedInRtOrKeyFrameOffsetInPlayer;
        public byte DeltaFrameFlagOrSecondFieldInCXFlagOrAudioPayload;
        public uint TimeIndex;

        public DateTime Timestamp => TimeConverter.TimeIndexToTime(TimeIndex);

        public byte AudioPayload => DeltaFrameFlagOrSecondFieldInCXFlagOrAudioPayload;
    }
}
