/*
 * Records when each decoding pipeline stage finished and derives each stage's wait as the gap
 * between consecutive timestamps.
 */
using System;
using TelreRex.Play.Decoding;

namespace TelreRex.Play.Video
{
    public class DecodingStatistic
    {
        internal DateTime StartDecodingPipelineTime;

        internal DateTime FreeBlockReceivedTime;
        internal DateTime ReceiveVideoMessageFromSourceTime;
        internal DateTime FrameDecodedTime;

        public int DecodedFramesBuffer { get; set; }

        /// <summary>
        /// A span is meaningful only once both of its timestamps are set; an unset field holds
        /// DateTime.MinValue.
        /// </summary>
        public TimeSpan WaitFreeBlock => FreeBlockReceivedTime - StartDecodingPipelineTime;
        public TimeSpan WaitSource => ReceiveVideoMessageFromSourceTime - FreeBlockReceivedTime;
        public TimeSpan WaitDecoding => FrameDecodedTime - ReceiveVideoMessageFromSourceTime;
        
		public DecodingStatistic()
		{
		}
    }
}
