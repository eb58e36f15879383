using System.Collections;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Settings.Automation;

namespace TelreRex.Configurator.ViewModels;

/// <summary>
/// One step of a macro in the macro editor; removing it takes it out of the editor's list of steps.
/// </summary>
public abstract class MacroCommandViewModel : ViewModelBase
{
    public static readonly PropertyData ModelProperty = RegisterProperty<MacroCommandViewModel, MacroCommand>(x => x.Model);

    private readonly IList _sourceCollection;

    [Model(SupportIEditableObject = false)]
    public MacroCommand Model
    {
        get => GetValue<MacroCommand>(ModelProperty);
        private set => SetValue(ModelProperty, value);
    }

    public Command RemoveCommand { get; }

    protected MacroCommandViewModel(MacroCommand model, IList sourceCollection)
    {
        _sourceCollection = sourceCollection ?? throw new ArgumentNullException(nameof(sourceCollection));
        Model = model ?? throw new ArgumentNullException(nameof(model));
        RemoveCommand = new Command(() => _sourceCollection.Remove(this));
    }
}
