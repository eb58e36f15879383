/*
 * Resolves detector type names reported by an external source into SDK AnalyticsDetectorType
 * values, and turns them back into names for display and for saving. TryGetDetectorType is the
 * shared resolver. It accepts the snake_case names in Definitions or, failing that, an enum member
 * name in any case, so both "fire" and "firedetector" yield FireDetector. The other methods build
 * on it: saved names are enum names, display names come from DisplayNames, and unknown input
 * passes through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelreRex.Analytics.SDK;

namespace ConfigGUI.ViewModel.EditChannelModules.EditChannelModules;

/// <summary>
/// Каталог поддерживаемых SOKOL-детекторов для внешнего источника.
/// </summary>
internal static class ExternalSourceDetectorCatalog
{
    /// <summary>
    /// Case-insensitive, so Fire and fire both match; every value here also needs a DisplayNames
    /// entry, or GetDisplayName falls back to the raw name.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, AnalyticsDetectorType> Definitions =
        new Dictionary<string, AnalyticsDetectorType>(StringComparer.OrdinalIgnoreCase)
        {
            ["class_counting"] = AnalyticsDetectorType.ClassCounting,
            ["cross_line"] = AnalyticsDetectorType.CrossLine,
            ["fire"] = AnalyticsDetectorType.FireDetector,
            ["intrusion_zone"] = AnalyticsDetectorType.IntrusionZone,
            ["motion"] = AnalyticsDetectorType.Motion,
            ["object_classifier"] = AnalyticsDetectorType.ObjClassifierDetector,
            ["plate_recognition"] = AnalyticsDetectorType.RcPlateDetector,
            ["sabotage"] = AnalyticsDetectorType.Sabotage,
            ["smoke"] = AnalyticsDetectorType.SmokeDetector,
            ["weapon"] = AnalyticsDetectorType.RcWeaponDetector,
        };

    private static readonly IReadOnlyDictionary<AnalyticsDetectorType, string> DisplayNames =
        new Dictionary<AnalyticsDetectorType, string>
        {
            [AnalyticsDetectorType.ClassCounting] = "Подсчёт объектов",
            [AnalyticsDetectorType.CrossLine] = "Детектор пересечения линии",
            [AnalyticsDetectorType.FireDetector] = "Детектор огня",
            [AnalyticsDetectorType.IntrusionZone] = "Вторжение в зону",
            [AnalyticsDetectorType.Motion] = "Нейросетевой детектор движения",
            [AnalyticsDetectorType.ObjClassifierDetector] = "Классификатор объектов",
            [AnalyticsDetectorType.RcPlateDetector] = "Распознавание автомобильных номеров",
            [AnalyticsDetectorType.Sabotage] = "Детектор саботажа",
            [AnalyticsDetectorType.SmokeDetector] = "Детектор дыма",
            [AnalyticsDetectorType.RcWeaponDetector] = "Детектор оружия",
        };

    /// <summary>
    /// Возвращает человекочитаемое имя типа детектора.
    /// </summary>
    public static string GetDisplayName(string? detectorType)
    {
        if (string.IsNullOrWhiteSpace(detectorType))
        {
            return string.Empty;
        }

        // Example: "cross_line" yields the Russian line-crossing label, while an unknown "thermal"
        // is returned exactly as given.
        return TryGetDetectorType(detectorType, out var analyticsDetectorType)
               && DisplayNames.TryGetValue(analyticsDetectorType, out var displayName)
            ? displayName
            : detectorType;
    }

    /// <summary>
    /// Возвращает имя детектора, которое нужно сохранить в настройках SOKOL.
    /// </summary>
    public static string GetDetectorNameToSave(string? detectorType)
    {
        // "fire" is saved as "FireDetector"; a name that cannot be resolved, including null, is
        // returned unchanged.
        return TryGetDetectorType(detectorType, out var analyticsDetectorType)
            ? analyticsDetectorType.ToString()
            : detectorType!;
    }

    /// <summary>
    /// Проверяет, включён ли детектор в текущем списке SOKOL-модулей.
    /// </summary>
    public static bool IsConfigured(string? detectorType, IReadOnlyCollection<string>? configuredDetectors)
    {
        // A null or empty list means nothing is configured, so the result is false.
        if (configuredDetectors is not { Count: > 0 })
        {
            return false;
        }

        // The detector is compared in saved-name form, so the configured list must hold enum names
        // such as FireDetector (in any case) to match.
        return configuredDetectors.Contains(GetDetectorNameToSave(detectorType), StringComparer.OrdinalIgnoreCase);
    }

    internal static bool TryGetDetectorType(string? detectorType, out AnalyticsDetectorType analyticsDetectorType)
    {
        if (string.IsNullOrWhiteSpace(detectorType))
        {
            // The out value set here is the same marker value that MapToAnalyticsDetectors filters
            // out.
            analyticsDetectorType = (AnalyticsDetectorType)255;
            return false;
        }

        // The map is tried first, so snake_case names win; the Enum.TryParse fallback ignores
        // case.
        return Definitions.TryGetValue(detectorType, out analyticsDetectorType)
               || Enum.TryParse(detectorType, true, out analyticsDetectorType);
    }
}
