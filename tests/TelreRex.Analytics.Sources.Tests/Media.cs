using System.Diagnostics;

namespace TelreRex.Analytics.Sources.Tests;

/// <summary>
/// Test input made at test time with Debian's ffmpeg, in a folder removed when the tests end.
/// </summary>
internal static class Media
{
    private static readonly string Root = Path.Combine(Path.GetTempPath(), "telrerex-sources-" + Guid.NewGuid().ToString("N"));

    static Media() => AppDomain.CurrentDomain.ProcessExit += (_, _) => Directory.Delete(Root, true);

    public static string NewFolder() => Directory.CreateDirectory(Path.Combine(Root, Guid.NewGuid().ToString("N"))).FullName;

    /// <summary>
    /// Runs ffmpeg with the arguments, writing the output file, and returns its path.
    /// </summary>
    public static string Make(string arguments, string output)
    {
        using var process = Process.Start(new ProcessStartInfo("ffmpeg", $"-v error -y {arguments} \"{output}\"")
        {
            RedirectStandardError = true
        })!;
        var error = process.StandardError.ReadToEnd();
        process.WaitForExit();
        if (process.ExitCode != 0)
            throw new InvalidOperationException("ffmpeg: " + error);
        return output;
    }

    /// <summary>
    /// A test pattern at 160x120 and 25 fps, as frames of the given count.
    /// </summary>
    public static string Pattern(int frames) => $"-f lavfi -i testsrc=size=160x120:rate=25 -frames:v {frames}";
}
