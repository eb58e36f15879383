using System.Collections;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Settings;
using TelreRex.Settings.Automation;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// A macro step that sets a channel's recording speed variable to a recording mode.
/// </summary>
public abstract class SetRecordSpeedVariableMacroCommandBaseViewModel : RecordSpeedVariableMacroCommandBaseViewModel
{
    public static readonly PropertyData RecordingModeProperty = RegisterProperty<SetRecordSpeedVariableMacroCommandBaseViewModel, VideoRecordingMode>(x => x.RecordingMode);

    [ViewModelToModel(nameof(Model))]
    public VideoRecordingMode RecordingMode
    {
        get => GetValue<VideoRecordingMode>(RecordingModeProperty);
        set => SetValue(RecordingModeProperty, value);
    }

    public IReadOnlyList<VideoRecordingMode> RecordingModes { get; } = Enum.GetValues<VideoRecordingMode>();

    protected SetRecordSpeedVariableMacroCommandBaseViewModel(SetRecordSpeedVariableMacroCommandBase model, IList sourceCollection) : base(model, sourceCollection)
    {
    }
}
