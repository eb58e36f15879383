using System.Diagnostics;

namespace TelreRex.Codec.Tests;

/// <summary>
/// Test input made at test time with Debian's ffmpeg, and ffprobe to read results back.
/// </summary>
internal static class Media
{
    private static readonly string Root = Path.Combine(Path.GetTempPath(), "telrerex-codec-" + Guid.NewGuid().ToString("N"));

    static Media() => AppDomain.CurrentDomain.ProcessExit += (_, _) => Directory.Delete(Root, true);

    public static string NewFolder() => Directory.CreateDirectory(Path.Combine(Root, Guid.NewGuid().ToString("N"))).FullName;

    /// <summary>
    /// Runs ffmpeg with the arguments and returns the output file's bytes.
    /// </summary>
    public static byte[] Make(string arguments, string output)
    {
        Run("ffmpeg", $"-v error -y {arguments} \"{output}\"");
        return File.ReadAllBytes(output);
    }

    /// <summary>
    /// ffprobe's key=value lines for the entries, e.g. "stream=codec_name", sorted, each once.
    /// </summary>
    public static string[] Probe(string file, string entries)
        => Run("ffprobe", $"-v error -show_entries {entries} -of default=nw=1 \"{file}\"")
            .Split('\n', StringSplitOptions.RemoveEmptyEntries).Distinct().Order().ToArray();

    /// <summary>
    /// A red H.264 stream at 160x120 and 25 fps, one access unit a list entry (split at the access
    /// unit delimiters), a key frame every 25 frames.
    /// </summary>
    public static List<byte[]> RedH264(string folder, double seconds)
    {
        var stream = Make($"-f lavfi -i color=c=red:size=160x120:rate=25 -t {seconds} -c:v libx264 -bf 0 -g 25 " +
                          "-x264-params aud=1 -pix_fmt yuv420p", Path.Combine(folder, "red.h264"));
        var units = new List<byte[]>();
        var start = 0;
        for (var i = 4; i + 4 < stream.Length; i++)
        {
            if (stream[i] == 0 && stream[i + 1] == 0 && stream[i + 2] == 0 && stream[i + 3] == 1 && stream[i + 4] == 9)
            {
                units.Add(stream[start..i]);
                start = i;
            }
        }
        units.Add(stream[start..]);
        return units;
    }

    public static bool IsKeyFrame(byte[] unit)
    {
        for (var i = 0; i + 3 < unit.Length; i++)
            if (unit[i] == 0 && unit[i + 1] == 0 && unit[i + 2] == 1 && (unit[i + 3] & 0x1F) == 5)
                return true;
        return false;
    }

    private static string Run(string program, string arguments)
    {
        using var process = Process.Start(new ProcessStartInfo(program, arguments)
        {
            RedirectStandardOutput = true,
            RedirectStandardError = true
        })!;
        var output = process.StandardOutput.ReadToEnd();
        var error = process.StandardError.ReadToEnd();
        process.WaitForExit();
        if (process.ExitCode != 0)
            throw new InvalidOperationException($"{program} {arguments}: {error}");
        return output;
    }
}
