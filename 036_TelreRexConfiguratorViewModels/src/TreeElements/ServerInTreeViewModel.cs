/*
 * Base tree node for a server. Catel maps ServerState, Warnings, Name, Host and Port from the
 * IServer model. The constructor sets the model first and then registers the mapped Warnings
 * collection for WPF cross-thread collection synchronization using its SyncRoot. CloseAsync
 * unregisters it before the base close. Subclasses supply CategoryName and Children.
 */
using System.Collections.ObjectModel;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Configurator.SDK;
using TelreRex.Configurator.SDK.Models.Servers;
using TelreRex.UICommon.Collections;
using TelreRex.UICommon.Controls.TreeListView;

namespace TelreRex.Configurator.ViewModels.TreeElements;

public abstract class ServerInTreeViewModel : ViewModelBase, ITreeNodeViewModel
{
    public static readonly PropertyData NameProperty = RegisterProperty<ServerInTreeViewModel, string>(x => x.Name);
    public static readonly PropertyData HostProperty = RegisterProperty<ServerInTreeViewModel, string>(x => x.Host);
    public static readonly PropertyData PortProperty = RegisterProperty<ServerInTreeViewModel, uint>(x => x.Port);
    public static readonly PropertyData ServerStateProperty = RegisterProperty<ServerInTreeViewModel, ServerState>(x => x.ServerState);
    public static readonly PropertyData WarningsProperty = RegisterProperty<ServerInTreeViewModel, ReadOnlySyncObservableCollection<string>>(x => x.Warnings);
    public static readonly PropertyData IsExpandedProperty = RegisterProperty<ServerInTreeViewModel, bool>(x => x.IsExpanded);
    public static readonly PropertyData IsSelectedProperty = RegisterProperty<ServerInTreeViewModel, bool>(x => x.IsSelected);
    public static readonly PropertyData ModelProperty = RegisterProperty<ServerInTreeViewModel, IServer>(x => x.Model);

    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public ServerState ServerState => GetValue<ServerState>(ServerStateProperty);

    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public ReadOnlySyncObservableCollection<string> Warnings => GetValue<ReadOnlySyncObservableCollection<string>>(WarningsProperty);

    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public string Name
    {
        get
        {
            // A null or empty model name yields Localization.ServerDefaultName as is; unlike
            // channel nodes, no number is appended.
            var modelName = GetValue<string>(NameProperty);
            return !string.IsNullOrEmpty(modelName)
                ? modelName
                : Localization.ServerDefaultName;
        }
    }

    [ViewModelToModel(Mode = ViewModelToModelMode.OneWay)]
    public string Host => GetValue<string>(HostProperty);

    [ViewModelToModel]
    public uint Port => GetValue<uint>(PortProperty);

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

    [Model(SupportIEditableObject = false)]
    public IServer Model
    {
        get => GetValue<IServer>(ModelProperty);
        private set => SetValue(ModelProperty, value);
    }

    /// <summary>
    /// Each subclass provides this grouping label, for example a localized name for its kind of
    /// server.
    /// </summary>
    public abstract string CategoryName { get; }

    public abstract ReadOnlyObservableCollection<ITreeNodeViewModel> Children { get; }

    object ITreeNodeViewModel.Model => Model;

    protected ServerInTreeViewModel(IServer server)
    {
        // Model must be assigned before the synchronization call, because Warnings is read through
        // the model mapping and passed to it.
        Model = server ?? throw new ArgumentNullException(nameof(server));

        // Синхронизация для управления доступом из разных потоков
        System.Windows.Data.BindingOperations.EnableCollectionSynchronization(Warnings, Warnings.SyncRoot);
    }

    protected override Task CloseAsync()
    {
        // This pairs with the constructor's registration and removes the collection from WPF's
        // synchronization so bindings no longer lock on its SyncRoot.
        System.Windows.Data.BindingOperations.DisableCollectionSynchronization(Warnings);


        return base.CloseAsync();
    }

}
