/*
 * Finds and loads the native FFmpeg libraries for FFmpeg.AutoGen once per process, and sends
 * FFmpeg's log output to an ILogger. LoadFFmpeg runs through a Lazy, so concurrent callers share
 * one load. It sets ffmpeg.RootPath to the application folder, its runtimes native subfolder, or a
 * Linux system library folder, then calls into FFmpeg to read the version and license. On Linux,
 * Initialize first rewrites the bound major versions to the installed ones, so the directory
 * search and the load look for files that exist. The path can only be set before the load.
 */
using FFmpeg.AutoGen;
using Microsoft.Extensions.Logging;
using System.Runtime.InteropServices;


namespace TelreRex.Analytics.Sources.Decoders;

public static class FFmpegLoader
{
    /// <summary>
    /// Set once a root path has been chosen; it also stops UseInstalledVersions from changing
    /// versions afterwards.
    /// </summary>
    private static bool _isPathSet;

    public static string FFmpegVersion { get; private set; } = string.Empty;
    public static string FFmpegLicense { get; private set; } = string.Empty;

    private static bool _isFFmpegLoaded;

    /// <summary>
    /// A Lazy in its default thread-safe mode runs LoadFFmpeg at most once. If LoadFFmpeg throws,
    /// the exception is cached and rethrown to every later caller.
    /// </summary>
    private static readonly Lazy<object?> LazyLoader = new(() =>
    {
        LoadFFmpeg();
        return new object();
    });

    private static string FFmpegPath
    {
        get => ffmpeg.RootPath ?? string.Empty;
        // Refuses changes after loading and requires an existing directory. An empty path from a
        // failed search therefore throws DirectoryNotFoundException here.
        set
        {
            if (_isFFmpegLoaded)
                throw new InvalidOperationException("FFmpeg libraries were already loaded!");

            if (!Directory.Exists(value))
                throw new DirectoryNotFoundException("The specified FFmpeg directory does not exist!");

            ffmpeg.RootPath = value;
            _isPathSet = true;
        }
    }

    public static void SafeThreadLoad() => _ = LazyLoader.Value; // Thread Safe Singleton invoke is enough

    /// <summary>
    /// Kept alive here, since FFmpeg holds only a native pointer to it.
    /// </summary>
    private static av_log_set_callback_callback? _logCallback;

    /// <summary>
    /// Loads FFmpeg for a program that logs through ILogger: FFmpeg's own lines at
    /// <paramref name="level"/> or above go to <paramref name="logger"/>. Where the system holds
    /// another major version of a library than the bindings name (Debian 12 has FFmpeg 5.1), the
    /// installed one is loaded.
    /// </summary>
    public static unsafe void Initialize(ILogger logger, LogLevel level)
    {
        // Must run before the load, since the version map decides which file names are searched
        // for and loaded.
        UseInstalledVersions();
        SafeThreadLoad();
        // Microsoft log levels map to FFmpeg thresholds; None and any other value silence FFmpeg.
        ffmpeg.av_log_set_level(level switch
        {
            LogLevel.Trace => ffmpeg.AV_LOG_TRACE,
            LogLevel.Debug => ffmpeg.AV_LOG_DEBUG,
            LogLevel.Information => ffmpeg.AV_LOG_INFO,
            LogLevel.Warning => ffmpeg.AV_LOG_WARNING,
            LogLevel.Error => ffmpeg.AV_LOG_ERROR,
            LogLevel.Critical => ffmpeg.AV_LOG_FATAL,
            _ => ffmpeg.AV_LOG_QUIET
        });
        _logCallback = (avClass, avLevel, format, arguments) =>
        {
            // FFmpeg levels grow with verbosity, so a value above the current threshold is
            // dropped.
            if (avLevel > ffmpeg.av_log_get_level())
                return;

            const int size = 1024;
            var line = stackalloc byte[size];
            // Lets av_log_format_line2 prefix the line with the context name when it decides one
            // is due.
            var printPrefix = 1;
            ffmpeg.av_log_format_line2(avClass, avLevel, format, arguments, line, size, &printPrefix);
            // Trimmed to drop FFmpeg's trailing newline; empty lines are not logged.
            var text = Marshal.PtrToStringUTF8((nint)line)?.TrimEnd();
            if (string.IsNullOrEmpty(text))
                return;

            // Each FFmpeg level goes to the first Microsoft level whose bound it meets. E.g.
            // AV_LOG_PANIC becomes Critical, and AV_LOG_VERBOSE, which lies between INFO and
            // DEBUG, becomes Debug.
            logger.Log(avLevel switch
            {
                <= ffmpeg.AV_LOG_FATAL => LogLevel.Critical,
                <= ffmpeg.AV_LOG_ERROR => LogLevel.Error,
                <= ffmpeg.AV_LOG_WARNING => LogLevel.Warning,
                <= ffmpeg.AV_LOG_INFO => LogLevel.Information,
                <= ffmpeg.AV_LOG_DEBUG => LogLevel.Debug,
                _ => LogLevel.Trace
            }, "{Message}", text);
        };
        ffmpeg.av_log_set_callback(_logCallback);
    }

    /// <summary>
    /// For each library whose bound version (libavcodec.so.61 and so on) is not installed, takes
    /// the highest major version that is, in the application folder and the system library folders.
    /// </summary>
    private static void UseInstalledVersions()
    {
        // Skipped once a path is fixed, and on systems other than Linux.
        if (_isPathSet || !RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            return;

        // Candidate folders in order: the application folder, /lib, /lib64, then entries from
        // ld.so.conf and from each file in ld.so.conf.d. Only folders that exist are kept.
        var dirs = new[] { AppContext.BaseDirectory, "/lib", "/lib64" }
            .Concat(File.Exists("/etc/ld.so.conf") ? ParseLdSoConf("/etc/ld.so.conf") : [])
            .Concat(Directory.Exists("/etc/ld.so.conf.d/")
                ? Directory.GetFiles("/etc/ld.so.conf.d/").SelectMany(ParseLdSoConf)
                : [])
            .Where(Directory.Exists)
            .ToList();

        // Iterates over a copy because the map is updated inside the loop.
        foreach (var (name, version) in ffmpeg.LibraryVersionMap.ToList())
        {
            var prefix = $"lib{name}.so.";
            if (dirs.Any(d => File.Exists(Path.Combine(d, prefix + version))))
                continue;

            // Reads the number after ".so." in each matching file name. E.g. libavcodec.so.59
            // yields 59, while libavcodec.so.59.37.100 fails to parse and counts as -1. With no
            // match the result is -1, and the bound version is kept.
            var installed = dirs.SelectMany(d => Directory.GetFiles(d, prefix + "*"))
                .Select(Path.GetFileName)
                .Select(f => f!.StartsWith(prefix) && int.TryParse(f[prefix.Length..], out var major) ? major : -1)
                .DefaultIfEmpty(-1)
                .Max();
            if (installed >= 0)
                ffmpeg.LibraryVersionMap[name] = installed;
        }
    }

    /// <summary>
    /// This method should be called before using any of the FFmpeg libraries!
    /// ffmpeg libraries are very fragile, and if they can't find specified library on a specified path, they might cause issues.
    /// </summary>
    private static void LoadFFmpeg()
    {
        if (_isFFmpegLoaded)
            return;
        // The folder search runs only when no path was set beforehand.
        if (!_isPathSet)
            FFmpegPath = GetFFmpegDirectory();

        // These calls are what actually load the libraries, so a missing or mismatched library
        // shows up here.
        try
        {
            ffmpeg.av_log_set_level(ffmpeg.AV_LOG_INFO);
            FFmpegVersion = ffmpeg.av_version_info();
            FFmpegLicense = ffmpeg.avcodec_license();

        }
        catch (DllNotFoundException dllException)
        {
            // Rethrown as DllNotFoundException naming the directory, so the loaded flag stays
            // false.
            HandleLibraryLoadError(dllException);
        }
        catch (NotSupportedException notSupportedException)
        {
            HandleLibraryLoadError(notSupportedException);
        }

        _isFFmpegLoaded = true;
    }


    private static string GetFFmpegDirectory()
    {
        string currentDir = AppContext.BaseDirectory;
        // postproc is left out of the required set, so a folder can match without it.
        var foundLibraries = FunctionResolverBase.LibraryDependenciesMap
            .Where(x => x.Key != "postproc")
            .ToDictionary(k => k.Key, k => false);

        // The application folder is tried first; only if that fails are system folders searched,
        // with a fresh set of flags.
        string internalPath=FindForInternalPath(currentDir, foundLibraries);
        if(string.IsNullOrEmpty(internalPath))
            return FindLinuxPath(foundLibraries.ToDictionary(k => k.Key, k => false));

        return internalPath;
    }
    private static string FindLinuxPath(Dictionary<string, bool> foundLibraries)
    {
        string currentDir = string.Empty;

        var searchDirs = new List<string>();

        if (File.Exists("/etc/ld.so.conf"))
        {
            searchDirs.AddRange(ParseLdSoConf("/etc/ld.so.conf"));
        }

        if (Directory.Exists("/etc/ld.so.conf.d/"))
        {
            foreach (var confFile in Directory.GetFiles("/etc/ld.so.conf.d/"))
            {
                searchDirs.AddRange(ParseLdSoConf(confFile));
            }
        }

        // Добавляем стандартные системные каталоги
        searchDirs.AddRange(new[] { "/lib", "/lib64" });

        // Found flags carry over between folders. The search ends once every library has been seen
        // in some folder and returns the last folder where one was found.
        foreach (var dir in searchDirs)
        {
            if (string.IsNullOrEmpty(dir)) continue;


            foreach (var item in FunctionResolverBase.LibraryDependenciesMap)
            {
                var libraryName = item.Key;
                var libraryVersion = ffmpeg.LibraryVersionMap[libraryName];

                var lib = $"lib{libraryName}.so.{libraryVersion}";
                if (string.IsNullOrEmpty(lib)) return string.Empty;

                if (File.Exists(Path.Combine(dir, lib)))
                {
                    foundLibraries[item.Key] = true;
                    currentDir = dir;
                }
            }

            if (foundLibraries.All(k => k.Value)) 
                return currentDir;
        }
        return string.Empty;
    }
    /// <summary>
    /// Looks for each library first in the given folder, then in
    /// runtimes/&lt;platform&gt;-&lt;arch&gt;/native below it. E.g. on 64-bit Linux, avcodec
    /// version 61 is looked up as libavcodec.so.61 in both places, the second being
    /// runtimes/linux-x64/native.
    /// </summary>
    private static string FindForInternalPath(
        string currentDir,
        Dictionary<string, bool> foundLibraries)
    {
        string targetDir = string.Empty;
        foreach (var item in FunctionResolverBase.LibraryDependenciesMap)
        {
            var libraryName = item.Key;
            var libraryVersion = ffmpeg.LibraryVersionMap[libraryName];

            var lib = string.Empty;
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                lib = GetNativeLibraryNameWindows(libraryName, libraryVersion);
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                lib = GetNativeLibraryNameLinux(libraryName, libraryVersion);

            // On a system that is neither Windows nor Linux, no file name is built and the search
            // returns empty.
            if (string.IsNullOrEmpty(lib)) return string.Empty;

            if (File.Exists(Path.Combine(currentDir, lib)))
            {
                foundLibraries[item.Key] = true;
                targetDir = currentDir;
                continue;
            }

            string platform = RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? "win" : "linux";
            var path = Path.Combine(
                    currentDir,
                    "runtimes",
                    $"{platform}-{RuntimeInformation.OSArchitecture.ToString().ToLower()}",
                    "native");

        

            if (File.Exists(Path.Combine(path, lib)))
            {
                foundLibraries[item.Key] = true;
                targetDir = path;
            }
        }

        // Returns the folder of the last library found, but only when every required library was
        // found.
        if (foundLibraries.All(k => k.Value)) return targetDir;
        return string.Empty;
    }

    private static string? GetNativeLibraryNameLinux(string libraryName, int version) => $"lib{libraryName}.so.{version}";


    /// <summary>
    /// Windows DLL names put the major version after a dash, e.g. avcodec-61.dll.
    /// </summary>
    private static string? GetNativeLibraryNameWindows(string libraryName, int version) => $"{libraryName}-{version}.dll";

    private static void HandleLibraryLoadError(Exception exception) =>
        throw new DllNotFoundException("Cannot load FFmpeg libraries from " + FFmpegPath + " directory.", exception);

    /// <summary>
    /// Returns each non-blank line with leading spaces removed, skipping comments and include
    /// directives; included files are not followed.
    /// </summary>
    internal static IEnumerable<string> ParseLdSoConf(string pathFile)
    {
        IList<string> dirs = new List<string>();
        using var textReader = new StringReader(File.ReadAllText(pathFile));
        string? line;
        while ((line = textReader.ReadLine()) != null)
        {
            line = line.TrimStart();
            if (line.Length == 0 || line.StartsWith("#") || line.StartsWith("include"))
            {
                continue;
            }
            dirs.Add(line);
        }
        return dirs;
    }
}
