using System.Collections;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Settings.Automation;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// A macro step that acts on one channel of the server, chosen by its id.
/// </summary>
public abstract class CameraMacroCommandBaseViewModel : MacroCommandViewModel
{
    public static readonly PropertyData ChannelIdProperty = RegisterProperty<CameraMacroCommandBaseViewModel, int>(x => x.ChannelId);

    [ViewModelToModel(nameof(Model))]
    public int ChannelId
    {
        get => GetValue<int>(ChannelIdProperty);
        set => SetValue(ChannelIdProperty, value);
    }

    protected CameraMacroCommandBaseViewModel(CameraMacroCommandBase model, IList sourceCollection) : base(model, sourceCollection)
    {
    }
}
