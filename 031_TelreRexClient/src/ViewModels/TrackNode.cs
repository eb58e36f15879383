/*
 * Points of a track, each stamped with a time. TrackRectNode adds a region rectangle and
 * TrackFrameNode adds a bitmap frame, and the track classes enqueue them as events arrive.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace TelreRex.Client.ViewModels
{
    public class TrackNode
    {
        public DateTime Time { get; }

        public TrackNode(DateTime time)
        {
            Time = time;
        }
    }

    public class TrackRectNode : TrackNode
    {
        public Rect Region { get; }

        public TrackRectNode(DateTime time, Rect region) : base(time)
        {
            Region = region;
        }
    }

    public class TrackFrameNode : TrackNode
    {
        public BitmapSource Frame { get; }

        public TrackFrameNode(DateTime time, BitmapSource frame) : base(time)
        {
            Frame = frame;
        }
    }
}
