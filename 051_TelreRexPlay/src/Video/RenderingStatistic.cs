/*
 * Holds timestamps for one frame's rendering stages and derives each stage's duration as the gap
 * between consecutive timestamps. The stages run from waiting for a decoded frame through sync and
 * resizing to drawing. Delay is set separately by callers.
 */
using System;

namespace TelreRex.Play.Video
{
    public class RenderingStatistic
    {
        internal DateTime StartRendering;

        internal DateTime ReceivedDecodedFrameTime;
        internal DateTime BeforeRenderActionsCompletedTime;
        internal DateTime FrameResizedTime;
        internal DateTime RenderTime;

        public TimeSpan WaitDecodedFrame => ReceivedDecodedFrameTime - StartRendering;
        public TimeSpan WaitSync => BeforeRenderActionsCompletedTime - ReceivedDecodedFrameTime;
        public TimeSpan WaitResizing => FrameResizedTime - BeforeRenderActionsCompletedTime;
        public TimeSpan WaitRendering => RenderTime - FrameResizedTime;

        public TimeSpan Delay { get; set; }

        public RenderingStatistic()
        {
        }
    }
}
