/*
 * Builds the demo-mode server license from a local file: the platform's cache folder is located,
 * "demo.lic" is read, its bytes are turned into text by LicenseChecker, and that text is
 * deserialized as JSON into a SoftLicenseFile. The module, option and report names in the file are
 * split into an engine prefix and a key, and each pair is mapped to a typed entry with its count.
 * Pairs that cannot be mapped are dropped. One StringBuilder is passed through every step, so read
 * errors and unsupported names pile up and are reported once at the end. A missing file or any
 * read failure yields an empty SoftLicenseFile instead of an exception.
 */
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using TelreRex.Analytics.Core.Configuration;
using LicenseType = TelreRex.Analytics.Core.Configuration.LicenseType;

namespace TelreRex.Analytics.Core.Protection;

internal static class DemoLicenseReader
{
    /// <summary>
    /// Engine name given to entries that could not be mapped; the Get* methods filter on it to drop
    /// them.
    /// </summary>
    private const string UnknowModuleName = "Unknow";

    /// <summary>
    /// Names are matched by prefix in list order. Every prefix ends in '-', and none is a prefix of
    /// another, so at most one engine matches. For example, "nva3d-volume3d" maps to ("TelreRex
    /// 3D", VolumeDetectorSettings3D).
    /// </summary>
    private static readonly List<(string key, string name)> Engines =
        new()
        {
            ("nva-", "TelreRex"), ("nva3d-", "TelreRex 3D"),
            ("nvarc-", "TelreRexRC"), ("int-", "IntLab"), ("3dv-", "3DiVi"),
            ("na-", "DalviNix")
        };

    /// <summary>
    /// Keys are the text left after the engine prefix is removed, matched exactly and
    /// case-sensitively, so "nvarc-rcfire" gives ("TelreRexRC", RcFireDetectorSettings). Only the
    /// prefix is cut off, so a hyphen inside a key still works: "nva-object-classificator" looks up
    /// "object-classificator".
    /// </summary>
    private static readonly IReadOnlyDictionary<string, Type> KnownDetectors = new Dictionary<string, Type>
    {
        { "motion", typeof(MotionDetectorSettings) },
        { "face", typeof(FaceDetectorSettings) },
        { "hardhat", typeof(HardhatControlDetectorSettings) },
        { "heatmap", typeof(HeatmapDetectorSettings) },
        { "crossline", typeof(CrossLineDetectorSettings) },
        { "rccrossline", typeof(RcCrossLineDetectorSettings) },
        { "intrusion", typeof(IntrusionDetectorSettings) },
        { "rcintrusion", typeof(RcIntrusionDetectorSettings) },
        { "counter", typeof(CounterDetectorSettings) },
        { "rccounter", typeof(RcCounterDetectorSettings) },
        { "left", typeof(ObjectLeftDetectorSettings) },
        { "removed", typeof(ObjectRemovedDetectorSettings) },
        { "sabotage", typeof(SabotageDetectorSettings) },
        { "rcsabotage", typeof(RcSabotageDetectorSettings) },
        { "fire", typeof(FireDetectorSettings) },
        { "rcfire", typeof(RcFireDetectorSettings) },
        { "smoke", typeof(SmokeDetectorSettings) },
        { "rcsmoke", typeof(RcSmokeDetectorSettings) },
        { "speed", typeof(SpeedDetectorSettings) },
        { "fhidden", typeof(HiddenFaceDetectorSettings) },
        { "human", typeof(HumanDetectorSettings) },
        { "activity", typeof(ActivityDetectorSettings) },
        { "object", typeof(ObjectDetectorSettings) },
        { "plate", typeof(PlateDetectorSettings) },
        { "lpr", typeof(LicensePlateRecognitionDetectorSettings) },
        { "wagonrec", typeof(WagonRecognitionDetectorSettings) },
        { "facerec", typeof(FaceRecognizerSettings) },
        { "rcfacerec", typeof(RcFaceRecognizerSettings) },
        { "loudsound", typeof(LoudSoundDetectorSettings) },
        { "roomcontrol", typeof(RoomControlDetectorSettings) },
        { "devicecontrol", typeof(DeviceControlDetectorSettings) },
        { "personalcontrol", typeof(PersonalControlDetectorSettings) },
        { "zonecontrol", typeof(ZoneControlDetectorSettings) },
        { "qrcode", typeof(QRDetectorSettings) },
        { "qrverify", typeof(QRVerifierSettings) },
        { "smoking", typeof(SmokingControlDetectorSettings) },
        { "object-classificator", typeof(ObjectClassDetectorSettings) },
        { "weapon", typeof(WeaponDetectorSettings) },
        { "rcweapon", typeof(RcWeaponDetectorSettings) },
        { "coveralls", typeof(CoverallsControlDetectorSettings) },
        { "volume3d", typeof(VolumeDetectorSettings3D) },
        { "roomcontrol3d", typeof(RoomControlDetectorSettings3D) },
        { "pose", typeof(PoseDetectorSettings) },
        { "gesture", typeof(GestureDetectorSettings) },
        { "classcounter", typeof(ClassCounterDetectorSettings) },
        { "loitering", typeof(LoiteringDetectorSettings) },
        { "protectiveequipment", typeof(ProtectiveEquipmentDetectorSettings) },
        { "items", typeof(ItemsDetectorSettings) },
        { "upload", typeof(UploadDetectorSettings) },
        { "upload3d", typeof(UploadDetectorSettings3D) },
        { "safety", typeof(SafetyDetectorSettings)},
    };

    /// <summary>
    /// Option keys use the same prefix split as detectors; "neuro-tracking3D" must keep its capital
    /// D to match.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, Type> KnownOptions = new Dictionary<string, Type>
    {
        {
            "facerec-mask", typeof(FaceRecognitionMaskDetectionOption)
        },
        {
            "face-liveness", typeof(FaceLivenessOption)
        },
        {
            "neuro-tracking", typeof(NeuroTrackingOption)
        },
        {
            "neuro-tracking3D", typeof(NeuroTracking3DOption)
        },
        {
            "skeleton-tracking", typeof(SkeletonTrackingOption)
        },
        {
            "dynamic-mode", typeof(DynamicModeOption)
        }
    };
    /// <summary>
    /// Report names resolve only when the text after the prefix is exactly "unique-report".
    /// </summary>
    private static readonly IReadOnlyDictionary<string, Type> KnownReports = new Dictionary<string, Type>
    {
        {
            "unique-report",
            typeof(UniqueReportOption)
        },
    };

    /// <summary>
    /// Reading, mapping and logging share one StringBuilder, so its contents decide at the end
    /// whether problems are reported or earlier errors are cleared.
    /// </summary>
    public static ServerInformation ReadOrDefault(LicenseWatcher.NonDublicateReporter reporter)
    {
        var sb = new StringBuilder();
        var fileLicense = GetLicenseFile(sb);
        // The identifier is a dummy, so a demo license is not tied to any machine or dongle.
        var id = ServerIdentifier.Dummy();
        var channels = fileLicense.MaxChannelsCount;
        DateTime? expiration = fileLicense.Expiration;
        var modules = GetModules(fileLicense.Modules, sb);
        var options = GetOptions(fileLicense.Options, sb);
        var reports = GetReports(fileLicense.Reports, sb);
        // Any text at all, whether an exception message or an unsupported-name line, is reported
        // at Information level. An empty builder means a clean read, and the reporter's earlier
        // errors are cleared.
        if (sb.Length > 0)
            reporter.Report(sb.ToString(), LogLevel.Information);
        else
            reporter.ClearErrors();

        var license = new ServerInformation(id, channels, modules, options,
            reports, expiration, LicenseType.Demo);
        return license;
    }

    /// <summary>
    /// Each entry is mapped first and the "Unknow" entries are filtered out before the dictionary
    /// is built, so several unsupported names never collide on the same placeholder key.
    /// </summary>
    internal static IReadOnlyDictionary<AnalyticsModule, int> GetModules(IReadOnlyDictionary<string, int> fileModules,
        StringBuilder logger)
    {
        return fileModules.Select(kvp => new { Key = ToModule(kvp.Key, logger), kvp.Value })
            .Where(kvp => kvp.Key.Engine != UnknowModuleName)
            .ToDictionary(item => item.Key, item => item.Value);
    }

    internal static IReadOnlyDictionary<AnalyticsModuleOption, int> GetOptions(IReadOnlyDictionary<string, int> fileOptions, StringBuilder logger)
    {
        return fileOptions.Select(kvp => new { Key = ToOption(kvp.Key, logger), kvp.Value })
                      .Where(kvp => kvp.Key.Engine != UnknowModuleName)
                      .ToDictionary(item => item.Key, item => item.Value);
    }

    internal static IReadOnlyDictionary<AnalyticsReportOption, int> GetReports(IReadOnlyDictionary<string, int> fileReports, StringBuilder logger)
    {
        return fileReports.Select(kvp => new { Key = ToReport(kvp.Key, logger), kvp.Value })
                          .Where(kvp => kvp.Key.Engine != UnknowModuleName)
                          .ToDictionary(item => item.Key, item => item.Value);
    }

    /// <summary>
    /// Every engine is tried. A name whose prefix matches but whose key is unknown logs "... module
    /// is not supported" and falls through to the placeholder. A name with no known prefix, such as
    /// "xyz-face", returns the placeholder without logging anything.
    /// </summary>
    private static AnalyticsModule ToModule(string moduleName, StringBuilder logger)
    {
        foreach (var engine in Engines)
            if (moduleName.StartsWith(engine.key))
            {
                var detectorkey = moduleName.Substring(engine.key.Length);
                if (KnownDetectors.TryGetValue(detectorkey, out var type))
                    return new AnalyticsModule(engine.name, type);
                logger.AppendLine($"{moduleName} module is not supported");
            }

        return new AnalyticsModule(UnknowModuleName, typeof(DetectorSettings));
    }

    /// <summary>
    /// Same prefix-then-key lookup as ToModule, but against KnownOptions, with an option-specific
    /// message.
    /// </summary>
    private static AnalyticsModuleOption ToOption(string moduleName, StringBuilder logger)
    {
        foreach (var engine in Engines)
            if (moduleName.StartsWith(engine.key))
            {
                var optionkey = moduleName.Substring(engine.key.Length);
                if (KnownOptions.TryGetValue(optionkey, out var type))
                    return new AnalyticsModuleOption(engine.name, type);
                logger.AppendLine($"{moduleName} option is not supported");
            }


        return new AnalyticsModuleOption(UnknowModuleName, typeof(DetectorOptionSettings));
    }

    /// <summary>
    /// Same lookup against KnownReports; a report that cannot be mapped gets DetectorOptionSettings
    /// as its placeholder type.
    /// </summary>
    private static AnalyticsReportOption ToReport(string moduleName, StringBuilder logger)
    {
        foreach (var engine in Engines)
            if (moduleName.StartsWith(engine.key))
            {
                var reportKey = moduleName.Substring(engine.key.Length);
                if (KnownReports.TryGetValue(reportKey, out var type))
                    return new AnalyticsReportOption(engine.name, type);
                logger.AppendLine($"{moduleName} report is not supported");
            }

        return new AnalyticsReportOption(UnknowModuleName, typeof(DetectorOptionSettings));
    }

    /// <summary>
    /// Any exception is turned into a logged message plus an empty SoftLicenseFile. This covers a
    /// missing folder variable, a read failure, decoding or bad JSON, so the caller always gets an
    /// object back.
    /// </summary>
    private static SoftLicenseFile GetLicenseFile(StringBuilder logger)
    {
        try
        {
            var text = GetLicenseText();
            // No file (empty text) counts as having no license and adds no message.
            if (string.IsNullOrEmpty(text))
                return new SoftLicenseFile();

            var res = JsonConvert.DeserializeObject<SoftLicenseFile>(text);
            // DeserializeObject returns null for JSON text "null", which is replaced by an empty
            // file here.
            return res ?? new SoftLicenseFile();
        }
        catch (Exception ue)
        {
            logger.AppendLine(ue.Message);
            return new SoftLicenseFile();
        }
    }

    /// <summary>
    /// Finds the license at ProgramData\Torlarex\Analytics\demo.lic on Windows or under /var/cache
    /// elsewhere. It returns an empty string when the file is absent, and otherwise hands the raw
    /// bytes to LicenseChecker to produce the JSON text.
    /// </summary>
    private static string GetLicenseText()
    {
        var isWindows = RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
        var cachePath = isWindows ? Environment.GetEnvironmentVariable("ProgramData") : "/var/cache";
        // This exception is caught in GetLicenseFile and its message ends up in the report.
        if (string.IsNullOrEmpty(cachePath))
            throw new NotSupportedException("Can't detect license folder.");

        var licenseFolder = Path.Combine(cachePath, "Torlarex", "Analytics");
        // Off Windows the whole path is lowercased, giving /var/cache/torlarex/analytics.
        licenseFolder = isWindows ? licenseFolder : licenseFolder.ToLower();

        var licenseFileName = Path.Combine(licenseFolder, "demo.lic");
        if (!File.Exists(licenseFileName))
            return string.Empty;

        var buffer = File.ReadAllBytes(licenseFileName);
        var license = LicenseChecker.GetLicenseText(buffer);
        return license;
    }
}
