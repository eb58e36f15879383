using ConfigGUI.Model.Analytics;
using TelreRex.Analytics.SDK;

namespace ConfigGUI.ViewModel.EditChannelModules;

/// <summary>
/// A detector module of the analysis area: its kind, the engine that runs it and why the server
/// cannot run it, if it cannot.
/// </summary>
public sealed class MenuModuleTreeItem : NotifyObject
{
    private string? _engine;
    private CauseAnalyticsModule _causeAnalyticsModuleWarning;

    public MenuModuleTreeItem(AnaliticsModuleType moduleType, string? engine = null)
    {
        ModuleType = moduleType;
        _engine = engine;
    }

    /// <summary>
    /// A detector type that has no module kind throws.
    /// </summary>
    public MenuModuleTreeItem(AnalyticsDetectorType detectorType, string? engine)
        : this(AnalyticsHelper.ConvertDetectorsType(detectorType), engine)
    {
    }

    public AnaliticsModuleType ModuleType { get; }

    public string Title => AnalyticsHelper.GetDescription(ModuleType);

    public string? Engine
    {
        get => _engine;
        set => RaisePropertyChanged(ref _engine, value);
    }

    public CauseAnalyticsModule CauseAnalyticsModuleWarning
    {
        get => _causeAnalyticsModuleWarning;
        set => RaisePropertyChanged(ref _causeAnalyticsModuleWarning, value);
    }
}
