/*
 * Collects Linux hardware and OS details by reading /proc and /sys files and by running lspci
 * through bash. A file that does not exist reads as an empty line array, so each lookup quietly
 * falls back to the next source. Memory figures come from /proc/meminfo in kB and are converted to
 * GB strings. The GPU data is parsed line by line from the lspci output into a growing list.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using TelreRex.Analytics.Core.Services;

namespace TelreRex.Analytics.Core.Services;

[System.Runtime.Versioning.SupportedOSPlatform("linux")]
internal class LinuxPlatformInfo : IPlatformInfo
{
    /// <summary>
    /// CPU name and core count come from /proc/cpuinfo first. An empty name falls back to
    /// cpu0/name, then soc0/model, then the device-tree model. A core count still at zero falls
    /// back to counting cpuN directories. NumberOfProcessors always comes from
    /// Environment.ProcessorCount.
    /// </summary>
    public static CpuInfo GetCpuInfo()
    {
        var info = new CpuInfo();

        var cpuInfoLines = TryReadLineFromFile("/proc/cpuinfo");
        var cpu0NameLines = TryReadLineFromFile("/sys/devices/system/cpu/cpu0/name");
        var socModelLines = TryReadLineFromFile("/sys/devices/soc0/model");
        var deviceTreeModelLines = TryReadLineFromFile("/proc/device-tree/model");

        if (cpuInfoLines.Length > 0)
        {
            // If the "cpu cores" line is missing or not an integer, NumberOfCores is left
            // unchanged, which triggers the directory-count fallback below.
            if (int.TryParse(ParseLinesByToken(cpuInfoLines, "cpu cores"), out var cores))
                info.NumberOfCores = cores;
            info.Name = ParseLinesByToken(cpuInfoLines, "model name");
            info.SerialNumber = ParseLinesByToken(cpuInfoLines, "Serial");
        }

        if (string.IsNullOrEmpty(info.Name))
        {
            if (cpu0NameLines.Length > 0)
                info.Name = cpu0NameLines.First().Trim();
            else if (socModelLines.Length > 0)
                info.Name = socModelLines.First().Trim();
            else if (deviceTreeModelLines.Length > 0)
                info.Name = deviceTreeModelLines.First().Trim();
        }

        if (info.NumberOfCores == 0)
        {
            var baseUri = "/sys/devices/system/cpu";
            if (Directory.Exists(baseUri))
                info.NumberOfCores = Directory.GetDirectories(baseUri, "cpu*")
                    .Count(dir => Regex.IsMatch(new DirectoryInfo(dir).Name, @"^cpu\d+$"));
        }

        info.NumberOfProcessors = Environment.ProcessorCount;

        return info;
    }

    /// <summary>
    /// Substrings compared against the lowercased card name to decide whether to ask for a CUDA
    /// runtime version.
    /// </summary>
    private static readonly string[] VideoCardsCuda = { "nvidia" };

    /// <summary>
    /// The pipeline lists VGA devices, keeps each slot id and runs lspci -v on it. Any stderr
    /// output gives an empty list. Each card is finalized when it has a name and either a driver
    /// has been seen or a new VGA header arrives; a fresh entry is then appended. The list
    /// therefore always ends with the entry in progress, which is blank if the last card was
    /// finalized.
    /// </summary>
    public IReadOnlyList<GpuInfo> GetGpuInfo()
    {
        var info = new List<GpuInfo>();
        var process = new Process();
        process.StartInfo.FileName = "bash";
        process.StartInfo.Arguments =
            "-c \"lspci | grep ' VGA ' | cut -d' ' -f 1 | xargs -i lspci -v -s {}"; //cardinfo + driverinfo
        process.StartInfo.UseShellExecute = false;
        process.StartInfo.RedirectStandardOutput = true;
        process.StartInfo.RedirectStandardError = true;
        process.Start();
        var stdout = process.StandardOutput.ReadToEnd();
        var stderr = process.StandardError.ReadToEnd();
        process.WaitForExit();

        if (stderr.Length > 0) return info;

        var lines = stdout.Split(Environment.NewLine);
        using TextReader reader = new StringReader(stdout);
        var i = 0;
        info.Add(new GpuInfo());
        while (reader.ReadLine() is { } line)
        {
            // info[i] is the card being filled. Status, Capacity and AdapterType get fixed values,
            // and CudaVersion is set only for names containing "nvidia".
            if (!string.IsNullOrEmpty(info[i].Name) &&
                (!string.IsNullOrEmpty(info[i].DriverVersion) || line.IndexOf("VGA compatible controller", StringComparison.Ordinal) > 0))
            {
                info[i].Status = "OK";
                info[i].Capacity = "Unknown";
                info[i].AdapterType = "Unknown";
                info[i].CudaVersion = VideoCardsCuda.Any(g => info[i].Name.ToLower().Contains(g)) ? CudaService.GetCudaRuntimeVersion() : string.Empty;
                info.Add(new GpuInfo());
                i++;
                // A non-header line that triggered finalization is skipped. A header falls through
                // so its name goes into the new entry.
                if (line.IndexOf("VGA compatible controller", StringComparison.Ordinal) <= 0)
                    continue;
            }

            if (TryExtractValue(line, "VGA compatible controller", out var value))
                info[i].Name = value;
            else if (TryExtractValue(line, "Kernel driver in use", out value))
                info[i].DriverVersion = value;
        }

        return info;
    }

    /// <summary>
    /// Returns the text after the label with colons trimmed and one trailing parenthesised group
    /// removed. For "... VGA compatible controller: Foo Adapter (rev a1)" it returns " Foo Adapter
    /// ", keeping the surrounding spaces.
    /// </summary>
    private static bool TryExtractValue(string line, string label, out string res)
    {
        res = string.Empty;
        var index2 = line.IndexOf(label, StringComparison.Ordinal);
        if (index2 < 0) return false;

        var el = res = line[(index2 + label.Length)..].Trim(':');
        // el loses one character per pass until it ends with '('. res is then set to el without
        // that '(', and the loop ends once res no longer ends with ')'.
        while (res.EndsWith(')'))
        {
            el = el[..^1];
            if (el.EndsWith('('))
                res = el[..^1];
        }

        return true;
    }

    private static string[] TryReadLineFromFile(string filePath)
    {
        return File.Exists(filePath) ? File.ReadAllLines(filePath) : Array.Empty<string>();
    }

    /// <summary>
    /// Units checked against the lowercased line end; each is scaled to kB (kb×1, mb×1024,
    /// gb×1024²).
    /// </summary>
    private static string[] sizePattern = ["kb", "mb", "gb"];
    private static Dictionary<string, uint> sizePatternDict = new()
    {
        { "kb", 1 }, { "mb", 1024 }, { "gb", 1024 * 1024 }
    };

    /// <summary>
    /// Takes "MemTotal:       16303428 kB", keeps "       16303428 kB", matches "kb", cuts it off
    /// and parses 16303428, since ulong.TryParse allows the surrounding whitespace. It returns
    /// 16303428 × 1. A missing line, an unknown unit or a failed parse throws.
    /// </summary>
    private static ulong GetMemKBytesFromLine(string token)
    {
        var memTotalLine = TryReadLineFromFile("/proc/meminfo").FirstOrDefault(x => x.StartsWith(token))?[token.Length..];
        if (memTotalLine is not null)
        {
            var key = sizePattern.First(k => memTotalLine.ToLower().EndsWith(k));
            if (ulong.TryParse(memTotalLine[..^key.Length], out var res))
            {
                return sizePatternDict[key] * res;
            }
        }
        throw new Exception();
    }
    /// <summary>
    /// Returns the trimmed text after the first ':' of the first line starting with the token. For
    /// example, "model name\t: Foo CPU" gives "Foo CPU". With no colon the whole remainder is
    /// trimmed. It returns empty when no line matches.
    /// </summary>
    private static string ParseLinesByToken(string[] lines, string token)
    {
        var rawString = lines.FirstOrDefault(x => x.StartsWith(token))?[token.Length..];
        if (rawString is not null)
        {
            var indexOf = rawString.IndexOf(":", StringComparison.Ordinal);
            return rawString[(indexOf + 1)..^0].Trim();
        }
        return string.Empty;
    }

    /// <summary>
    /// The host name and the board's serial number from the device tree (empty where there is none).
    /// </summary>
    public static Types.EnvironmentInfo GetEnvironmentInfo() => new()
    {
        HostName = Environment.MachineName,
        DeviceTreeSerialNumber = string.Join("", TryReadLineFromFile("/proc/device-tree/serial-number")).Trim('\0', ' '),
    };

    /// <summary>
    /// Both values are kB divided by 1024² to get GB, and engaged is total minus available. For
    /// example, 16303428 kB total and 8000000 kB available give "15.5 GB" and "7.9 GB". Exceptions
    /// from GetMemKBytesFromLine are not caught here.
    /// </summary>
    public MemoryInfo GetMemoryInfo()
    {
        var info = new MemoryInfo();
        var maxMem = GetMemKBytesFromLine("MemTotal:");
        var avalMem = GetMemKBytesFromLine("MemAvailable:");
        var capacity = maxMem / 1024d / 1024d; // GB
        var engagedCapacity = avalMem / 1024d / 1024d;// GB
        info.Capacity = $"{Math.Round(capacity, 1)} GB";
        info.EngagedCapacity = $"{Math.Round(capacity - engagedCapacity, 1)} GB";
        return info;
    }

    /// <summary>
    /// Any exception is swallowed, so fields set before the failure stay filled. Caption holds the
    /// PlatformID name rather than a distribution name.
    /// </summary>
    public WindowsInfo GetOSInfo()
    {
        var info = new WindowsInfo();

        try
        {
            info.Caption = Environment.OSVersion.Platform.ToString();
            info.Version = Environment.OSVersion.VersionString;
            info.Architecture = RuntimeInformation.OSArchitecture.ToString();
            info.ProcessArchitecture = RuntimeInformation.ProcessArchitecture.ToString();
            info.VersionCore = Environment.OSVersion.Version.ToString();
        }
        catch (Exception)
        {
        }

        return info;
    }
}
