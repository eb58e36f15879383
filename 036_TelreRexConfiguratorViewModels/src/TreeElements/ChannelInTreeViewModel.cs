/*
 * Base tree node for a channel. Catel maps Name, Host, Port and IsAdam one way from the IChannel
 * model, and maps IsEnabled and IsSignalLost both ways. IsExpanded and IsSelected hold view-only
 * tree state. Subclasses supply Children, and the explicit ITreeNodeViewModel.Model returns the
 * same channel typed as object.
 */
using System.Collections.ObjectModel;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Configurator.SDK;
using TelreRex.Configurator.SDK.Models.Channels;
using TelreRex.UICommon.Controls.TreeListView;

namespace TelreRex.Configurator.ViewModels.TreeElements;

public abstract class ChannelInTreeViewModel : ViewModelBase, ITreeNodeViewModel
{
    public static readonly PropertyData NameProperty = RegisterProperty<ChannelInTreeViewModel, string>(x => x.Name);
    public static readonly PropertyData HostProperty = RegisterProperty<ChannelInTreeViewModel, string>(x => x.Host);
    public static readonly PropertyData PortProperty = RegisterProperty<ChannelInTreeViewModel, uint>(x => x.Port);
    public static readonly PropertyData IsEnabledProperty = RegisterProperty<ChannelInTreeViewModel, bool>(x => x.IsEnabled);
    public static readonly PropertyData IsSignalLostProperty = RegisterProperty<ChannelInTreeViewModel, bool>(x => x.IsSignalLost);
    public static readonly PropertyData ModelProperty = RegisterProperty<ChannelInTreeViewModel, IChannel>(x => x.Model);
    public static readonly PropertyData IsExpandedProperty = RegisterProperty<ChannelInTreeViewModel, bool>(x => x.IsExpanded);
    public static readonly PropertyData IsSelectedProperty = RegisterProperty<ChannelInTreeViewModel, bool>(x => x.IsSelected);
    public static readonly PropertyData IsAdamProperty = RegisterProperty<ChannelInTreeViewModel, bool>(x => x.IsAdam);

    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public string Name
    {
        get
        {
            // A null or empty model name falls back to the localized default name plus a one-based
            // number. For example, ChannelId 0 gives the default name followed by 1.
            var modelName = GetValue<string>(NameProperty);
            return !string.IsNullOrEmpty(modelName)
                ? modelName
                : $"{Localization.ChannelDefaultName} {Model.ChannelId + 1}";
        }
    }

    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public string Host => GetValue<string>(HostProperty);

    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public uint Port => GetValue<uint>(PortProperty);

    /// <summary>
    /// Without a Mode the attribute uses Catel's default two-way mapping, so setting IsEnabled also
    /// writes the value to the channel model.
    /// </summary>
    [ViewModelToModel]
    public bool IsEnabled
    {
        get => GetValue<bool>(IsEnabledProperty);
        set => SetValue(IsEnabledProperty, value);
    }

    [ViewModelToModel]
    public bool IsSignalLost
    {
        get => GetValue<bool>(IsSignalLostProperty);
        set => SetValue(IsSignalLostProperty, value);
    }

    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public bool IsAdam => GetValue<bool>(IsAdamProperty);

    /// <summary>
    /// With SupportIEditableObject set to false, Catel does not call BeginEdit, CancelEdit or
    /// EndEdit on the channel during the view model's lifecycle.
    /// </summary>
    [Model(SupportIEditableObject = false)]
    public IChannel Model
    {
        get => GetValue<IChannel>(ModelProperty);
        private set => SetValue(ModelProperty, value);
    }

    /// <summary>
    /// IsExpanded and IsSelected have no model mapping and live only on this object.
    /// </summary>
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

    public abstract ReadOnlyObservableCollection<ITreeNodeViewModel> Children { get; }

    /// <summary>
    /// The model must be set here before any mapped property is read, because Name dereferences
    /// Model to build its fallback.
    /// </summary>
    public ChannelInTreeViewModel(IChannel model)
    {
        Model = model ?? throw new ArgumentNullException(nameof(model));
    }

    object ITreeNodeViewModel.Model => Model;
}
