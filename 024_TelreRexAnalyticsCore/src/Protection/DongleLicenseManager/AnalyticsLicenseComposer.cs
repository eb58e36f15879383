/*
 * Builds an AnalyticsServerLicense by summing counts for numbered license entries. Callers create
 * a composer, call AddModule once per entry, then call GetResult. Key 1 adds to the channel total
 * and key 70 adds to the external channel total. Other keys are resolved through three static
 * tables that map numbers to module, option or operation names. Unknown positive keys go to the
 * reporter, and repeated keys accumulate.
 */
using LicenseServer.Domain;
using Microsoft.Extensions.Logging;
using TelreRex.Guardant.Interop;

namespace TelreRex.Analytics.Core.Protection.DongleLicenseManager;

#pragma warning disable CS0618 // Тип или член устарел

class AnalyticsLicenseComposer
{
    /// <summary>
    /// Receives UnsupportedEnumValue for keys that none of the tables know.
    /// </summary>
    private readonly IGuardantReadLicenseReporter _reporter;

    /// <summary>
    /// Starts at the constructor value and grows with every key-1 entry.
    /// </summary>
    private uint _maxChannels;
    /// <summary>
    /// Starts at zero and grows only with key-70 entries.
    /// </summary>
    private uint _maxExternalChannels;
    /// <summary>
    /// Per-name totals for module entries; _options and _operations work the same way for their
    /// tables.
    /// </summary>
    private readonly Dictionary<string, uint> _modules;
    private readonly Dictionary<string, uint> _options;
    private readonly Dictionary<string, uint> _operations;

    /// <summary>
    /// Filled once by the static constructor. The keys of the three tables do not overlap, so the
    /// lookup order in AddModule never changes the outcome.
    /// </summary>
    private static readonly Dictionary<int, string> KnownModules = new();

    private static readonly Dictionary<int, string> KnownOptions = new();

    private static readonly Dictionary<int, string> KnownOperations = new();



    public AnalyticsLicenseComposer(uint maxChannels, IGuardantReadLicenseReporter reporter)
    {
        _reporter = reporter;
        _modules = new();
        _options = new();
        _operations = new();
        _maxChannels = maxChannels;
    }

    /// <summary>
    /// Starts the channel total at zero, so only key-1 entries contribute to it.
    /// </summary>
    public AnalyticsLicenseComposer(IGuardantReadLicenseReporter reporter) : this(0, reporter) { }


    /// <summary>
    /// Dictionary.Add throws on a repeated key, so adding a duplicate number to one table would
    /// make the type fail to initialise.
    /// </summary>
    static AnalyticsLicenseComposer()
    {

        // || Приложения Аналитики | 
        KnownModules.Add(2, "TelreRex-FaceDetectorSettings");
        KnownModules.Add(3, "TelreRex-CrossLineDetectorSettings");
        KnownModules.Add(4, "TelreRex-IntrusionDetectorSettings");
        KnownModules.Add(5, "TelreRex-CounterDetectorSettings");
        KnownModules.Add(6, "TelreRex-HeatmapDetectorSettings");
        KnownModules.Add(7, "TelreRex-ObjectLeftDetectorSettings");
        KnownModules.Add(8, "TelreRex-ObjectRemovedDetectorSettings");
        KnownModules.Add(9, "TelreRex-FireDetectorSettings");
        KnownModules.Add(10, "TelreRex-SmokeDetectorSettings");
        KnownModules.Add(11, "TelreRex-SpeedDetectorSettings");
        KnownModules.Add(12, "DalviNix-LoudSoundDetectorSettings");
        KnownModules.Add(13, "TelreRex-HiddenFaceDetectorSettings");
        KnownModules.Add(14, "IntLab-LicensePlateRecognitionDetectorSettings");
        KnownModules.Add(15, "IntLab-WagonRecognitionDetectorSettings");
        KnownModules.Add(16, "TelreRex-HumanDetectorSettings");
        KnownModules.Add(17, "TelreRex-ActivityDetectorSettings");
        KnownModules.Add(18, "TelreRex-ObjectDetectorSettings");
        KnownModules.Add(19, "TelreRex-PersonalControlDetectorSettings");
        KnownModules.Add(20, "TelreRex-ZoneControlDetectorSettings");
        KnownModules.Add(21, "TelreRex-RoomControlDetectorSettings");
        KnownModules.Add(22, "TelreRex-DeviceControlDetectorSettings");
        KnownModules.Add(23, "TelreRex-QRDetectorSettings");
        KnownModules.Add(24, "TelreRex-SmokingControlDetectorSettings");
        KnownModules.Add(25, "TelreRex-SabotageDetectorSettings");
        KnownModules.Add(26, "TelreRex-ObjectClassDetectorSettings");

        KnownOptions.Add(27, "TelreRex-NeuroTrackingOption");
        KnownOptions.Add(28, "TelreRex-DynamicModeOption");
        KnownOptions.Add(29, "3DiVi-FaceRecognitionMaskDetectionOption");
        KnownOptions.Add(30, "3DiVi-FaceLivenessOption");

        KnownModules.Add(31, "3DiVi-FaceRecognizerSettings");
        KnownModules.Add(32, "TelreRex-HardhatControlDetectorSettings");
        KnownModules.Add(33, "TelreRex-PlateDetectorSettings");
        KnownModules.Add(34, "TelreRex-QRVerifierSettings");
        KnownModules.Add(35, "TelreRex-WeaponDetectorSettings");
        KnownOptions.Add(36, "TelreRex-SkeletonTrackingOption");

        KnownModules.Add(37, "TelreRex-CoverallsControlDetectorSettings");
        KnownModules.Add(38, "TelreRex 3D-VolumeDetectorSettings3D");
        KnownModules.Add(39, "TelreRex-PoseDetectorSettings");
        KnownModules.Add(40, "TelreRex-GestureDetectorSettings");
        KnownOperations.Add(41, "3DiVi-UniqueReportOption");

        KnownModules.Add(42, "TelreRex-ClassCounterDetectorSettings");
        KnownModules.Add(43, "TelreRex-LoiteringDetectorSettings");
        KnownModules.Add(44, "TelreRex-ProtectiveEquipmentDetectorSettings");
        KnownModules.Add(45, "TelreRexRC-RcCrossLineDetectorSettings");

        KnownModules.Add(46, "TelreRex-ItemsDetectorSettings");
        KnownModules.Add(47, "TelreRex 3D-RoomControlDetectorSettings3D");
        KnownOptions.Add(48, "TelreRex 3D-NeuroTracking3DOption");

        KnownModules.Add(49, "TelreRexRC-RcFireDetectorSettings");
        KnownModules.Add(50, "TelreRexRC-RcSmokeDetectorSettings");
        KnownModules.Add(51, "TelreRexRC-RcWeaponDetectorSettings");
        KnownModules.Add(52, "TelreRexRC-RcIntrusionDetectorSettings");
        KnownModules.Add(53, "TelreRexRC-RcCounterDetectorSettings");

        KnownModules.Add(54, "TelreRex-SafetyDetectorSettings");
        KnownModules.Add(55, "TelreRexRC-RcSabotageDetectorSettings");
        KnownModules.Add(56, "3DiVi-RcFaceRecognizerSettings");
        KnownModules.Add(57, "PlateCore-AutoPlateCoreDetectorSettings");
        KnownModules.Add(58, "PlateCore-WagonPlateCoreDetectorSettings");
        KnownModules.Add(59, "TelreRexRC-RcLoiteringDetectorSettings");
        KnownModules.Add(60, "TelreRexRC-RcMotionDetectorSettings");
        KnownModules.Add(61, "TelreRexRC-RcClassCounterDetectorSettings");
        KnownModules.Add(62, "TelreRexRC-RcShiftDetectorSettings");

        KnownOptions.Add(63, "PlateCore-RussiaGroupOption");
        KnownOptions.Add(64, "PlateCore-CisGroupOption");
        KnownOptions.Add(65, "PlateCore-EuropeGroupOption");
        KnownOptions.Add(66, "PlateCore-AsiaGroupOption");
        KnownOptions.Add(67, "PlateCore-AmericaGroupOption");

        KnownModules.Add(68, "TelreRexRC-RcPPEDetectorSettings");
        KnownModules.Add(69, "TelreRexRC-RcBraceletDetectorSettings");
    }


    /// <summary>
    /// Example: AddModule(1, 4) followed by AddModule(1, 2) gives 6 channels. Calling AddModule(3,
    /// 1) twice gives "TelreRex-CrossLineDetectorSettings" → 2. AddModule(41, 1) lands in the
    /// operations totals.
    /// </summary>
    public void AddModule(int key, uint count)
    {
        // Zero and negative keys are dropped without any report.
        if (key <= 0)
        {
            return;
        }
        if (key == 1)
        {
            _maxChannels += count;
            return;
        }
        if (key == 70)
        {
            _maxExternalChannels += count;
            return;
        }

        if (KnownModules.TryGetValue(key, out var modelVersionString))
        {
            // The first occurrence inserts the count, and each later occurrence adds to it.
            if (!_modules.TryAdd(modelVersionString, count))
            {
                _modules[modelVersionString] += count;
            }
            return;
        }
        if (KnownOptions.TryGetValue(key, out var optionVersionString))
        {
            if (!_options.TryAdd(optionVersionString, count))
            {
                _options[optionVersionString] += count;
            }
            return;
        }
        if (KnownOperations.TryGetValue(key, out var operationVersionString))
        {
            if (!_operations.TryAdd(operationVersionString, count))
            {
                _operations[operationVersionString] += count;
            }
            return;
        }

        // Reached only by a positive key other than 1 or 70 that is absent from all three tables.
        // The entry is reported and otherwise ignored.
        _reporter.UnsupportedEnumValue(key);
    }

    /// <summary>
    /// Builds fresh lists on each call, so it can be called more than once, and later AddModule
    /// calls do not alter a returned result.
    /// </summary>
    public AnalyticsServerLicense GetResult()
        => new AnalyticsServerLicense(_maxChannels, _maxExternalChannels, ToModules(_modules), ToOptions(_options), ToOperations(_operations));

    /// <summary>
    /// One license record per accumulated name; ToOptions and ToOperations do the same for their
    /// totals.
    /// </summary>
    private static IReadOnlyList<ModulesLicense> ToModules(IReadOnlyDictionary<string, uint> modules)
        => modules.Select(pair => new ModulesLicense(pair.Key, pair.Value)).ToList();

    private static IReadOnlyList<ModulesOptionLicense> ToOptions(IReadOnlyDictionary<string, uint> options)
        => options.Select(pair => new ModulesOptionLicense(pair.Key, pair.Value)).ToList();

    private static IReadOnlyList<OperationLicense> ToOperations(IReadOnlyDictionary<string, uint> operations)
        => operations.Select(pair => new OperationLicense(pair.Key, pair.Value)).ToList();
}
#pragma warning restore CS0618 // Тип или член устарел
