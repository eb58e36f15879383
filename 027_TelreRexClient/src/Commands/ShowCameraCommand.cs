/*
 * Handles "show_camera". It turns letter-keyed option pairs into VideoWindowOptions and asks the
 * window manager, on the UI thread, to show a video window for one camera.
 */
using System.Collections.Generic;
using System.IO;
using Catel.Services;
using TelreRex.Client.SDK;
using System;
using System.Windows;

namespace TelreRex.Client.Commands;

[ExternCommand("show_camera", CommandSignature = "show_camera m:[marker] l:[location]",
    Description = "Show video cell")]
public class ShowCameraCommand : CommandWithArgsExecutor
{
    private IWindowManager WindowManager { get; }
    private IDispatcherService DispatcherService { get; }

    public ShowCameraCommand(IWindowManager windowManager, IDispatcherService dispatcherService)
    {
        WindowManager = windowManager ?? throw new ArgumentNullException(nameof(windowManager));
        DispatcherService = dispatcherService ?? throw new ArgumentNullException(nameof(dispatcherService));
    }

    protected override void Execute(string commandName, IReadOnlyList<string> commandArgs, TextWriter textWriter)
    {
        VideoWindowOptions options = GetVideoWindowOptions(commandArgs);

        // "OK" is written only once the options have parsed. Any parse error is thrown before this
        // point and written out by OnNewCommand instead.
        textWriter.WriteLine("OK");
        DispatcherService.BeginInvoke(() =>
        {
            WindowManager.ShowVideoWindow(options);
        });
    }

    private static VideoWindowOptions GetVideoWindowOptions(IReadOnlyList<string> commandArgs)
    {
        // Arguments are read as option/value pairs keyed by the option's first character, e.g. m,
        // v1, l, v2 gives m→v1 and l→v2. Option 'm' is required, so leaving it out throws
        // KeyNotFoundException.
        IReadOnlyDictionary<char, string> dict = ToArgumentDictionary(commandArgs);

        Marker videoUri = GetMarker(dict['m']);
        Rect? windowLocation = null;
        if (dict.TryGetValue('l', out string locationStr))
        {
            windowLocation = Rect.Parse(locationStr);
        }

        bool openInArchive = false;
        DateTime? archiveStart = null;
        // Option 'a' turns on archive mode. The value "default" leaves the start time unset; any
        // other value is parsed as a DateTime.
        if (dict.TryGetValue('a', out string arch))
        {
            openInArchive = true;
            if (arch != "default")
            {
                archiveStart = DateTime.Parse(arch);
            }
        }

        TimeSpan? timeout = null;
        // Option 'o' is a timeout in whole seconds; a value that fails to parse leaves it unset
        // rather than failing.
        if (dict.TryGetValue('o', out string timeoutStr) && int.TryParse(timeoutStr, out int timeoutSeconds))
        {
            timeout = TimeSpan.FromSeconds(timeoutSeconds);
        }
        
        return new VideoWindowOptions()
        {
            ChannelMarker = videoUri,
            WindowLocation = windowLocation,
            OpenInArchiveMode = openInArchive,
            ArchiveTime = archiveStart,
            Timeout = timeout
        };
    }

    private static Marker GetMarker(string channelUriString)
    {
        Uri uri = new Uri(channelUriString);
        string shName = uri.Host;
        int port = uri.Port;
        // The camera id is the path after its first five characters, trimmed of slashes, e.g.
        // /cams/12/ gives 12. Scheme, host and port build the server marker.
        int cameraId = Convert.ToInt32(uri.AbsolutePath.Remove(0, "/cams".Length).Trim('/'));
        return Marker.ForCamera(Marker.ForServer(uri.Scheme, shName, port), cameraId);
    }

    private static IReadOnlyDictionary<char, string> ToArgumentDictionary(IReadOnlyList<string> commandArgs)
    {
        Dictionary<char, string> dictionary = new Dictionary<char, string>();
        // An odd argument count makes the last option read past the end and throw, and a repeated
        // option letter makes Add throw.
        for (int i = 0; i < commandArgs.Count; i += 2)
        {
            string opt = commandArgs[i];
            string val = commandArgs[i + 1];
            dictionary.Add(opt[0], val);
        }

        return dictionary;
    }
}
