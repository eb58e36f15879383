using System.Collections.ObjectModel;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Configurator.SDK.Models.Channels;
using TelreRex.UICommon.Controls.TreeListView;

namespace TelreRex.Configurator.ViewModels.TreeElements;

/// <summary>
/// Tree node of a camera pin, a leaf under its channel; the name and state follow the pin.
/// </summary>
public abstract class CameraPinInTreeViewModel : ViewModelBase, ITreeNodeViewModel
{
    private static readonly ReadOnlyObservableCollection<ITreeNodeViewModel> NoChildren = new(new ObservableCollection<ITreeNodeViewModel>());

    public static readonly PropertyData NameProperty = RegisterProperty<CameraPinInTreeViewModel, string>(x => x.Name);
    public static readonly PropertyData StateProperty = RegisterProperty<CameraPinInTreeViewModel, bool?>(x => x.State);
    public static readonly PropertyData ModelProperty = RegisterProperty<CameraPinInTreeViewModel, CameraPinBase>(x => x.Model);
    public static readonly PropertyData IsExpandedProperty = RegisterProperty<CameraPinInTreeViewModel, bool>(x => x.IsExpanded);
    public static readonly PropertyData IsSelectedProperty = RegisterProperty<CameraPinInTreeViewModel, bool>(x => x.IsSelected);

    /// <summary>
    /// A pin without a caption shows the default name and its one-based number.
    /// </summary>
    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public string Name
    {
        get
        {
            var modelName = GetValue<string>(NameProperty);
            return !string.IsNullOrEmpty(modelName) ? modelName : $"{DefaultName} {Model.PinId + 1}";
        }
    }

    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public bool? State => GetValue<bool?>(StateProperty);

    [Model(SupportIEditableObject = false)]
    public CameraPinBase Model
    {
        get => GetValue<CameraPinBase>(ModelProperty);
        private set => SetValue(ModelProperty, value);
    }

    public bool IsExpanded
    {
        get => GetValue<bool>(IsExpandedProperty);
        set => SetValue(IsExpandedProperty, value);
    }

    public bool IsSelected
    {
        get => GetValue<bool>(IsSelectedProperty);
        set => SetValue(IsSelectedProperty, value);
    }

    public ReadOnlyObservableCollection<ITreeNodeViewModel> Children => NoChildren;

    object ITreeNodeViewModel.Model => Model;

    protected abstract string DefaultName { get; }

    protected CameraPinInTreeViewModel(CameraPinBase pin)
    {
        Model = pin ?? throw new ArgumentNullException(nameof(pin));
    }
}
