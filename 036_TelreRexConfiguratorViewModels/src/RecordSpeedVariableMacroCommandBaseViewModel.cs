using System.Collections;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Settings.Automation;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// A macro step on a channel's recording speed variable, the alarm one or the motion one.
/// </summary>
public abstract class RecordSpeedVariableMacroCommandBaseViewModel : CameraMacroCommandBaseViewModel
{
    public static readonly PropertyData AlarmProperty = RegisterProperty<RecordSpeedVariableMacroCommandBaseViewModel, bool>(x => x.Alarm);

    [ViewModelToModel(nameof(Model))]
    public bool Alarm
    {
        get => GetValue<bool>(AlarmProperty);
        set => SetValue(AlarmProperty, value);
    }

    protected RecordSpeedVariableMacroCommandBaseViewModel(VariableMacroCommandBase model, IList sourceCollection) : base(model, sourceCollection)
    {
    }
}
