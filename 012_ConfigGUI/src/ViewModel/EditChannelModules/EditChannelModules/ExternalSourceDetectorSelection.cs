/*
 * Links the stored source settings, the detector list the source reports, and the UI check boxes.
 * GetConfiguredDetectorNames reads the saved module names. CreateItem turns each reported detector
 * into a list item whose check state follows that set. GetSelectedDetectorNames and
 * MapToAnalyticsDetectors then turn the checked items back into saved names and SDK types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelreRex.Analytics.Core;
using TelreRex.Analytics.SDK;

namespace ConfigGUI.ViewModel.EditChannelModules.EditChannelModules;

/// <summary>
/// Логика выбора детекторов внешнего источника.
/// </summary>
internal static class ExternalSourceDetectorSelection
{
    /// <summary>
    /// Получает имена включённых детекторов из настроек SOKOL-источника.
    /// </summary>
    public static HashSet<string>? GetConfiguredDetectorNames(ExternalSourceSettings? settings)
    {
        var modules = settings?.Modules;
        // Returning null rather than an empty set signals that no module list is stored, and
        // CreateItem treats that as selecting everything.
        if (modules is null)
        {
            return null;
        }

        return new HashSet<string>(
            modules.Where(detectorName => !string.IsNullOrWhiteSpace(detectorName)),
            StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Создаёт элемент списка детекторов по их описанию и текущему состоянию источника.
    /// </summary>
    public static ExternalSourceDetectorItemViewModel CreateItem(
        SokolDetectorInfo detector,
        IReadOnlyCollection<string>? configuredDetectors)
    {
        // A detector the source reports as disabled is never checked. An enabled one is checked
        // when the configured set is null or contains its saved name, so an empty set checks
        // nothing.
        return new ExternalSourceDetectorItemViewModel
        {
            Name = detector.Type,
            DisplayName = ExternalSourceDetectorCatalog.GetDisplayName(detector.Type),
            DetectorNameToSave = ExternalSourceDetectorCatalog.GetDetectorNameToSave(detector.Type),
            IsEnabled = detector.IsEnabled,
            IsChecked = detector.IsEnabled
                        && (configuredDetectors is null || ExternalSourceDetectorCatalog.IsConfigured(detector.Type, configuredDetectors)),
        };
    }

    /// <summary>
    /// Возвращает выбранные детекторы в формате для сохранения настроек.
    /// </summary>
    public static IEnumerable<string> GetSelectedDetectorNames(IEnumerable<ExternalSourceDetectorItemViewModel> detectors)
    {
        // Disabled items are skipped even if they are still checked.
        return detectors
            .Where(detector => detector.IsEnabled && detector.IsChecked)
            .Select(detector => detector.DetectorNameToSave);
    }

    /// <summary>
    /// Преобразует имена выбранных детекторов в SDK-типы.
    /// </summary>
    public static AnalyticsDetectorType[] MapToAnalyticsDetectors(IEnumerable<string> detectorNames)
    {
        // Unresolvable names are dropped and duplicates collapse, so fire and FireDetector
        // together give a single FireDetector entry.
        return detectorNames
            .Where(detectorName => !string.IsNullOrWhiteSpace(detectorName))
            .Select(detectorName => ExternalSourceDetectorCatalog.TryGetDetectorType(detectorName, out var detectorType)
                ? detectorType
                : (AnalyticsDetectorType)255)
            .Where(detectorType => detectorType != (AnalyticsDetectorType)255)
            .Distinct()
            .ToArray();
    }
}
