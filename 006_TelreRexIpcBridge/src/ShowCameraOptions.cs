/*
 * Options for the show_camera verb, read by RunShowCameraAsync to build the camera marker and the
 * optional location, archive and close-timeout parts of the command.
 */
using CommandLine;
using System;

namespace TelreRex.IpcBridge;

[Verb("show_camera", HelpText = "Open camera window")]
public class ShowCameraOptions
{
    [Option("remote", Default = ".", Hidden = true, HelpText = "Remote address or name")]
    public string ServerName { get; set; } = ".";

    [Option('h', "host", Required = true, HelpText = "Video server host to use")]
    public string VideoHost { get; set; } = string.Empty;

    /// <summary>
    /// This value and VideoHost are passed to Marker.ForServer.
    /// </summary>
    [Option('p', "port", Default = 7000, Required = false, HelpText = "Video server port to use")]
    public int VideoPort { get; set; }

    [Option('c', "channel", Required = true, HelpText = "Channel index")]
    public int VideoChannel { get; set; }

    [Option('l', "location", Required = false, HelpText = "Window location")]
    public string? Location { get; set; }

    /// <summary>
    /// Time is written into the command only when Archive is set, and is ignored otherwise.
    /// </summary>
    [Option('a', "archive", Required = false, SetName = "archive", HelpText = "Open in archive mode")]
    public bool Archive { get; set; }

    [Option('t', "time", Required = false, SetName = "archive", HelpText = "Archive play position")]
    public DateTime? Time { get; set; }

    /// <summary>
    /// The range is not enforced here. Out-of-range values throw in RunShowCameraAsync before
    /// anything is sent.
    /// </summary>
    [Option("timeout", Required = false, HelpText = "Window auto close timeout [1 - 100 seconds]")]
    public int? Timeout { get; set; }
}
