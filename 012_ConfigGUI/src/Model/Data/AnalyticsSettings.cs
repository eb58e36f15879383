/*
 * Wraps the SDK analytics settings for the GUI: scene, general and analyse options as GUI model
 * objects, plus detectors keyed by detector type. The parameterless constructor only creates an
 * empty detector map. The SDK-based constructor chains to it, wraps the three SDK sections, then
 * fills the map.
 */
#nullable enable
using System;
using System.Collections.Generic;
using ConfigGUI.ViewModel.EditChannelModules;
using Newtonsoft.Json;

using TelreRex.Analytics.SDK;

namespace ConfigGUI.Model.Data;

/// <summary>
/// Отображение конфигурации аналитики в интерфейсе для записи в json
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public sealed class AnalyticsSettings : NotifyObject
{
    private SceneSettings _scene = null!;
    private GeneralSettings _general = null!;
    private AnalyseOptions _analyse = null!;
    
    //Детекторы
    [JsonProperty]
    public Dictionary<AnalyticsDetectorType, DetectorSettings>? Detectors { get; set; }
    
    //Настройки сцены
    [JsonProperty]
    public SceneSettings Scene
    {
        get => _scene;
        set => RaisePropertyChanged(ref _scene, value);
    }
    
    //Общие настройки для аналитики
    [JsonProperty]
    public GeneralSettings General
    {
        get => _general;
        set => RaisePropertyChanged(ref _general, value);
    }

    [JsonProperty]
    public AnalyseOptions Analyse
    {
        get => _analyse;
        set => RaisePropertyChanged(ref _analyse, value);
    }
    
    public AnalyticsSettings() =>
        Detectors = new Dictionary<AnalyticsDetectorType, DetectorSettings>();
    
    public AnalyticsSettings(TelreRex.Analytics.SDK.AnalyticsSettings channelDataAnalytics) : this()
    {
        General = new GeneralSettings(channelDataAnalytics.General!);
        Scene = new SceneSettings(channelDataAnalytics.Scene!);
        Analyse = new AnalyseOptions(channelDataAnalytics.Analyse!);
        
        SetupDetectors(channelDataAnalytics.Detectors);
    }
    
    /// <summary>
    /// Detectors whose type can't be resolved are skipped silently. So is any second detector of a
    /// type already present, because Dictionary.Add throws on a duplicate key, so the first of each
    /// type wins. A null list leaves the map empty.
    /// </summary>
    private void SetupDetectors(IReadOnlyList<DetectorSettings>? detectors)
    {
        if (detectors == null)
            return;
            
        foreach (var detector in detectors)
        {
            try
            {
                Detectors?.Add(DetectorTypes.GetDetectorType(detector), detector);
            }
            catch (Exception)
            {
                // ignored
            }
        }
    }
}
