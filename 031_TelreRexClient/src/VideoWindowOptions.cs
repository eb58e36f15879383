/*
 * Carries the settings for opening a video window: the channel marker, optional placement, archive
 * mode with an optional time, and a timeout.
 */
using System;
using System.Windows;
using TelreRex.Client.SDK;

namespace TelreRex.Client;

public class VideoWindowOptions
{
    public Marker ChannelMarker { get; set; } = null!;
    public Rect? WindowLocation { get; set; }
    public bool OpenInArchiveMode { get; set; }
    public DateTime? ArchiveTime { get; set; }
    public TimeSpan? Timeout { get; set; }
}
