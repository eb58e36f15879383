/*
 * Turns the detector and report availability dictionaries into lists of license items for display.
 * Detectors map one-to-one through a switch on detector type, with the used count, total and
 * unavailability reason taken from each AboutDetector. Reports keep only the unique license plate
 * report and only when its count is positive. A null or empty dictionary yields the shared empty
 * array, and output order follows the dictionary's enumeration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ConfigGUI.Model.License;
using TelreRex.Analytics.SDK;

namespace ConfigGUI.ViewModel.LicenseItems
{
    /// <summary>
    /// Creates license view models based on available detectors and reports.
    /// </summary>
    public static class LicenseItemFactory
    {
        /// <summary>
        /// Every dictionary entry becomes exactly one item, the unknown kind included.
        /// </summary>
        public static IReadOnlyList<LicenseItemBase> CreateDetectorLicenses(
            IReadOnlyDictionary<AnalyticsDetectorType, AboutDetector> availableDetectors)
        {
            if (availableDetectors == null || availableDetectors.Count == 0)
                return Array.Empty<LicenseItemBase>();

            // Capacity matches the entry count because each detector yields one item.
            var items = new List<LicenseItemBase>(availableDetectors.Count);
            items.AddRange(availableDetectors
                .Select(detector => CreateDetectorLicense(detector.Key, detector.Value))
                .Where(item => item != null));

            return items;
        }

        /// <summary>
        /// Example: a dictionary with the unique plate report at 5 and one other report type at 3
        /// gives a single UniqueReportLicense built with 5.
        /// </summary>
        public static IReadOnlyList<LicenseItemBase> CreateReportLicenses(
            IReadOnlyDictionary<AnalyticsReportType, int> availableReports)
        {
            if (availableReports == null || availableReports.Count == 0)
                return Array.Empty<LicenseItemBase>();

            var items = new List<LicenseItemBase>(availableReports.Count);
            foreach (var report in availableReports)
            {
                switch (report.Key)
                {
                    case AnalyticsReportType.UniqueLicensePlateRecognitionReport:
                        // A zero or negative count means the report is not available, so no item
                        // is added.
                        if (report.Value <= 0)
                            break;
                        items.Add(new UniqueReportLicense(report.Value));
                        break;
                    // Every other report type is ignored and adds nothing.
                    default:
                        break;
                }
            }

            return items;
        }

        private static LicenseItemBase CreateDetectorLicense(
            AnalyticsDetectorType detectorType,
            AboutDetector detector)
        {
            // A null AboutDetector still yields a license item, with used, total and reason all
            // null.
            var used = detector?.UseCount;
            var total = detector?.Total;
            var unavailableReason = detector?.NotSupportingReason;

            // Each enum value picks its own license class, and some class names differ from the
            // enum names, for example TruckDetector gives DeviceControlLicense and WindowDetector
            // gives SafetyControlLicense. RawCap types map to the classes starting with Rc.
            // Unknown and any type without an arm both give UnknownLicense, so a new enum value
            // shows as unknown until it is added here.
            return detectorType switch
            {
                AnalyticsDetectorType.Unknown => new UnknownLicense(used, total, unavailableReason),
                AnalyticsDetectorType.CrossLineDetector => new CrossLineLicense(used, total, unavailableReason),
                AnalyticsDetectorType.RawCapCrossLineDetector => new RcCrossLineLicense(used, total, unavailableReason),
                AnalyticsDetectorType.FaceDetector => new FaceLicense(used, total, unavailableReason),
                AnalyticsDetectorType.SabotageDetector => new SabotageLicense(used, total, unavailableReason),
                AnalyticsDetectorType.RawCapSabotageDetector => new RcSabotageLicense(used, total, unavailableReason),
                AnalyticsDetectorType.HeatmapDetector => new HeatmapLicense(used, total, unavailableReason),
                AnalyticsDetectorType.IntrusionDetector => new IntrusionLicense(used, total, unavailableReason),
                AnalyticsDetectorType.RawCapIntrusionDetector => new RcIntrusionLicense(used, total, unavailableReason),
                AnalyticsDetectorType.MotionDetector => new MotionLicense(used, total, unavailableReason),
                AnalyticsDetectorType.ObjectLeftDetector => new ObjectLeftLicense(used, total, unavailableReason),
                AnalyticsDetectorType.ObjectRemovedDetector => new ObjectRemovedLicense(used, total, unavailableReason),
                AnalyticsDetectorType.CounterDetector => new CounterLicense(used, total, unavailableReason),
                AnalyticsDetectorType.RawCapCounterDetector => new RcCounterLicense(used, total, unavailableReason),
                AnalyticsDetectorType.FireDetector => new FireLicense(used, total, unavailableReason),
                AnalyticsDetectorType.RawCapFireDetector => new RcFireLicense(used, total, unavailableReason),
                AnalyticsDetectorType.SmokeDetector => new SmokeLicense(used, total, unavailableReason),
                AnalyticsDetectorType.RawCapSmokeDetector => new RcSmokeLicense(used, total, unavailableReason),
                AnalyticsDetectorType.SpeedDetector => new SpeedLicense(used, total, unavailableReason),
                AnalyticsDetectorType.LoudSoundDetector => new LoudSoundLicense(used, total, unavailableReason),
                AnalyticsDetectorType.HiddenFaceDetector => new HiddenFaceLicense(used, total, unavailableReason),
                AnalyticsDetectorType.HumanDetector => new HumanLicense(used, total, unavailableReason),
                AnalyticsDetectorType.ActivityDetector => new ActivityLicense(used, total, unavailableReason),
                AnalyticsDetectorType.LicensePlateRecognitionDetector => new LicensePlateRecognitionLicense(used, total, unavailableReason),
                AnalyticsDetectorType.AutoPlateDetectorCore => new AutoPlateCoreLicense(used, total, unavailableReason),
                AnalyticsDetectorType.WagonPlateDetectorCore => new WagonPlateCoreLicense(used, total, unavailableReason),
                AnalyticsDetectorType.QrCodeDetector => new QRCodesLicense(used, total, unavailableReason),
                AnalyticsDetectorType.SmokingDetector => new SmokingControlLicense(used, total, unavailableReason),
                AnalyticsDetectorType.WeaponDetector => new WeaponLicense(used, total, unavailableReason),
                AnalyticsDetectorType.RawCapWeaponDetector => new RcWeaponLicense(used, total, unavailableReason),
                AnalyticsDetectorType.CustomDetector => new ObjectClassDetectorLicense(used, total, unavailableReason),
                AnalyticsDetectorType.HardhatDetector => new HardhatControlLicense(used, total, unavailableReason),
                AnalyticsDetectorType.PlateDetector => new PlateLicense(used, total, unavailableReason),
                AnalyticsDetectorType.QrVerifyDetector => new QRVerificationLicense(used, total, unavailableReason),
                AnalyticsDetectorType.WagonDetector => new WagonRecognitionLicense(used, total, unavailableReason),
                AnalyticsDetectorType.ObjectDetector => new ObjectLicense(used, total, unavailableReason),
                AnalyticsDetectorType.RoomDetector => new RoomControlLicense(used, total, unavailableReason),
                AnalyticsDetectorType.TruckDetector => new DeviceControlLicense(used, total, unavailableReason),
                AnalyticsDetectorType.PersonDetector => new PersonalControlLicense(used, total, unavailableReason),
                AnalyticsDetectorType.ZoneDetector => new ZoneControlLicense(used, total, unavailableReason),
                AnalyticsDetectorType.OverallDetector => new CoverallsControlLicense(used, total, unavailableReason),
                AnalyticsDetectorType.Volume3dDetector => new Volume3dLicense(used, total, unavailableReason),
                AnalyticsDetectorType.PoseDetector => new PoseDetectorLicense(used, total, unavailableReason),
                AnalyticsDetectorType.GestureDetector => new GestureDetectorLicense(used, total, unavailableReason),
                AnalyticsDetectorType.ObjectCounterDetector => new ObjectCounterDetectorLicense(used, total, unavailableReason),
                AnalyticsDetectorType.LoiteringDetector => new LoiteringDetectorLicense(used, total, unavailableReason),
                AnalyticsDetectorType.ProtEqDetector => new ProtectiveEquipmentDetectorLicense(used, total, unavailableReason),
                AnalyticsDetectorType.BurdenDetector => new ItemsDetectorLicense(used, total, unavailableReason),
                AnalyticsDetectorType.RoomDetector3D => new RoomControl3DLicense(used, total, unavailableReason),
                AnalyticsDetectorType.WindowDetector => new SafetyControlLicense(used, total, unavailableReason),
                AnalyticsDetectorType.FaceRecognizer => new FaceRecognitionLicense(used, total, unavailableReason),
                AnalyticsDetectorType.RawCapFaceRecognizer => new RcFaceRecognitionLicense(used, total, unavailableReason),
                AnalyticsDetectorType.RawCapMotionDetector => new RcMotionLicense(used, total, unavailableReason),
                AnalyticsDetectorType.RawCap_LoiteringDetector => new RcLoiteringDetectorLicense(used, total, unavailableReason),
                AnalyticsDetectorType.RawCap_CustomDetector => new RcClassCounterDetectorLicense(used, total, unavailableReason),
                AnalyticsDetectorType.RawCap_ShiftDetector => new RcShiftDetectorLicense(used, total, unavailableReason),
                AnalyticsDetectorType.RawCap_PPEDetector => new RcPPEDetectorLicense(used, total, unavailableReason),
                AnalyticsDetectorType.RawCap_BraceletDetector => new RcBraceletDetectorLicense(used, total, unavailableReason),
                _ => new UnknownLicense(used, total, unavailableReason)
            };
        }
    }
}
