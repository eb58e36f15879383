/*
 * Classifies detector settings as plate detectors by checking their runtime type against a fixed
 * list of three settings types.
 */
using TelreRex.Analytics.Core.Configuration;
using System.Collections.Generic;

namespace TelreRex.Analytics.Core.Helpers;

public static class DetectorsTypesHelper
{
    private static readonly IReadOnlyList<Type> PlateDetectorsTypes =
    [
        typeof(LicensePlateRecognitionDetectorSettings),
        typeof(PlateDetectorSettings),
        typeof(AutoPlateCoreDetectorSettings)
    ];

    public static bool IsPlateDetector(DetectorSettings ds)
    {
        // This is an exact type match, so a subclass of a listed type is not counted, and a null
        // ds throws.
        return PlateDetectorsTypes.Contains(ds.GetType());
    }
}
