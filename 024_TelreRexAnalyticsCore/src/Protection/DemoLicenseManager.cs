/*
 * Builds a ServerInformation from a signed demo license file. The file is read from a shared or
 * per-user data folder, verified by LicenseChecker and parsed from JSON into SoftLicenseFile. Its
 * module and option keys are then turned into AnalyticsModule and AnalyticsModuleOption values. If
 * the file cannot be found, read, verified or parsed, SoftLicenseFile defaults are used instead,
 * but an unknown module or option key throws NotSupportedException out of the constructor. All the
 * work happens once in the constructor, and License is fixed afterwards.
 */
using TelreRex.Analytics.Core.Configuration;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using IOPath = System.IO.Path;
using File = System.IO.File;
using RuntimeInformation = System.Runtime.InteropServices.RuntimeInformation;
using OSPlatform = System.Runtime.InteropServices.OSPlatform;

namespace TelreRex.Analytics.Core.Protection
{
    internal sealed class DemoLicenseManager : ILicenseManager
    {
        /// <summary>
        /// Maps each key prefix to its engine name; ToModule and ToOption test the prefixes in list
        /// order and stop at the first one that matches.
        /// </summary>
        private static readonly List<(string Prefix, string Name)> Engines = new List<(string, string)>
        {
            ("nva-", "TelreRex"),
            ("int-", "IntLab"),
            ("3dv-", "3DiVi"),
        };

        /// <summary>
        /// Maps the key part after the prefix, so "nva-motion" becomes MotionDetectorSettings under
        /// the TelreRex engine.
        /// </summary>
        private static readonly IReadOnlyDictionary<string, Type> KnownDetectors = new Dictionary<string, Type>
        {
            ["motion"] = typeof(MotionDetectorSettings),
            ["face"] = typeof(FaceDetectorSettings),
            ["heatmap"] = typeof(HeatmapDetectorSettings),
            ["crossline"] = typeof(CrossLineDetectorSettings),
            ["intrusion"] = typeof(IntrusionDetectorSettings),
            ["counter"] = typeof(CounterDetectorSettings),
            ["left"] = typeof(ObjectLeftDetectorSettings),
            ["removed"] = typeof(ObjectRemovedDetectorSettings),
            ["sabotage"] = typeof(SabotageDetectorSettings),
            ["fire"] = typeof(FireDetectorSettings),
            ["smoke"] = typeof(SmokeDetectorSettings),
            ["speed"] = typeof(SpeedDetectorSettings),
            ["fhidden"] = typeof(HiddenFaceDetectorSettings),
            ["human"] = typeof(HumanDetectorSettings),
            ["activity"] = typeof(ActivityDetectorSettings),
            ["object"] = typeof(ObjectDetectorSettings),
            ["lpr"] = typeof(LicensePlateRecognitionDetectorSettings),
            ["wagonrec"] = typeof(WagonRecognitionDetectorSettings),
            ["facerec"] = typeof(FaceRecognizerSettings),
            ["loudsound"] = typeof(LoudSoundDetectorSettings),
            ["roomcontrol"] = typeof(RoomControlDetectorSettings),
            ["devicecontrol"] = typeof(DeviceControlDetectorSettings),
            ["personalcontrol"] = typeof(PersonalControlDetectorSettings),
            ["zonecontrol"] = typeof(ZoneControlDetectorSettings),
            ["qrcode"] = typeof(QRDetectorSettings),
            ["smoking"] = typeof(SmokingControlDetectorSettings),
            ["object-classificator"] = typeof(ObjectClassDetectorSettings)
        };

        /// <summary>
        /// Option keys after the prefix; two keys map to NeuroTrackingOption, so either spelling in
        /// the file yields the same option type.
        /// </summary>
        private static readonly IReadOnlyDictionary<string, Type> KnownOptions = new Dictionary<string, Type>
        {
            ["facerec-mask"] = typeof(FaceRecognitionMaskDetectionOption),
            ["face-liveness"] = typeof(FaceLivenessOption),
            ["neuro-tracking"] = typeof(NeuroTrackingOption),
            ["dynamic-mode"] = typeof(NeuroTrackingOption)
        };

        public ServerInformation License { get; }

        public DemoLicenseManager()
        {
            // Never null: a missing, unverified or unparsable file is replaced by defaults, so
            // with no file the demo gets 4 channels, no modules, no options and an expiration of
            // DateTime.MinValue.
            SoftLicenseFile file = GetLicenseFile();
            var id = ServerIdentifier.Dummy();
            var maxChannelsCount = file.MaxChannelsCount;
            // Expiration is a non-nullable DateTime in the file, so this always has a value.
            DateTime? expiration = file.Expiration;
            // An unsupported key throws here and aborts construction, so CompositeLicenseManager
            // finds no usable source and fails.
            var modules = GetModules(file.Modules);
            var options = GetOptions(file.Options);
            License = new ServerInformation(id, maxChannelsCount, modules, options, expiration);
        }

        /// <summary>
        /// Converts each key with ToModule and keeps the count as the value; the first key that
        /// cannot be converted throws, and no partial dictionary is returned.
        /// </summary>
        private static IReadOnlyDictionary<AnalyticsModule, int> GetModules(IReadOnlyDictionary<string, int> fileModules)
        {
            return fileModules.ToDictionary(kvp => ToModule(kvp.Key), kvp => kvp.Value);
        }

        private static IReadOnlyDictionary<AnalyticsModuleOption, int> GetOptions(IReadOnlyDictionary<string, int> fileOptions)
        {
            return fileOptions.ToDictionary(kvp => ToOption(kvp.Key), kvp => kvp.Value);
        }

        /// <summary>
        /// Finds the engine by prefix, then the detector type by the rest of the key. For example,
        /// "int-face" matches "int-", leaves "face", and returns a module for the second engine
        /// with FaceDetectorSettings. "int-foo" throws with that engine's name and is not retried
        /// under other prefixes. A key with no known prefix, such as "face", throws the generic
        /// message. Both the prefix test and the lookup are case-sensitive.
        /// </summary>
        private static AnalyticsModule ToModule(string moduleName)
        {
            foreach ((var prefix, var name) in Engines)
            {
                if (moduleName.StartsWith(prefix))
                {
                    var typePart = moduleName.Substring(prefix.Length);
                    if (KnownDetectors.TryGetValue(typePart, out var detectorType))
                    {
                        return new AnalyticsModule(name, detectorType);
                    }

                    throw new NotSupportedException($"{name} module is not supported!");
                }
            }

            throw new NotSupportedException("Module is not supported!");
        }

        /// <summary>
        /// Uses the same prefix-then-lookup scheme as ToModule, but against KnownOptions; for
        /// example, "nva-face-liveness" gives FaceLivenessOption under the first engine.
        /// </summary>
        private static AnalyticsModuleOption ToOption(string moduleName)
        {
            foreach ((var prefix, var name) in Engines)
            {
                if (moduleName.StartsWith(prefix))
                {
                    var typePart = moduleName.Substring(prefix.Length);
                    if (KnownOptions.TryGetValue(typePart, out var optionType))
                    {
                        return new AnalyticsModuleOption(name, optionType);
                    }

                    throw new NotSupportedException($"{name} option is not supported!");
                }
            }

            throw new NotSupportedException("Option is not supported!");
        }

        private static SoftLicenseFile GetLicenseFile()
        {
            try
            {
                // GetLicenseText returns empty text when the file is absent or fails verification,
                // and deserializing empty text gives null, so the ?? supplies defaults; malformed
                // JSON throws and is caught below.
                return JsonConvert.DeserializeObject<SoftLicenseFile>(GetLicenseText()) ?? new SoftLicenseFile();
            }
            catch (Exception)
            {
                return new SoftLicenseFile();
            }
        }

        private static string GetLicenseText()
        {
            try
            {
                // Resolves to a fixed two-level subfolder under ProgramData on Windows or HOME
                // elsewhere; if that variable is unset, Combine receives null and throws, which
                // the catch turns into empty text.
                var licensePath = IOPath.Combine(
                    IOPath.Combine(
                        Environment.GetEnvironmentVariable(
                            RuntimeInformation.IsOSPlatform(OSPlatform.Windows)
                                ? "ProgramData"
                                : "HOME"), "Torlarex", "Analytics"), "demo.lic");
                if (!File.Exists(licensePath))
                {
                    return string.Empty;
                }

                // LicenseChecker throws on a bad header, compression or signature, and the catch
                // turns that into empty text, so a file that fails verification behaves like a
                // missing one.
                return LicenseChecker.GetLicenseText(File.ReadAllBytes(licensePath));
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
