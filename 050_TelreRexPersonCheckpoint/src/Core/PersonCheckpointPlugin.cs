/*
 * Plugs the person-checkpoint widget into the client. It supplies the widget descriptor and the
 * view-model type, and RegisterDependencies wires up the services and view templates that the
 * widget's view model depends on.
 */
using Catel.IoC;
using Catel.MVVM;
using TelreRex.Client;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.ClientCore.Models;
using TelreRex.EventFeed.ViewModels;
using TelreRex.PersonCheckpoint.ViewModels;
using TelreRex.PersonCheckpoint.Views;

namespace TelreRex.PersonCheckpoint.Core;

public class PersonCheckpointPlugin : IWidgetPlugin
{
    public WidgetDescriptor Descriptor { get; } = new PersonCheckpointWidgetDescriptor();
    public System.Type PluginViewModelType { get; } = typeof(PersonCheckpointWidgetViewModel);
    public int Priority { get; } = 750;

    public void RegisterDependencies(IServiceLocator serviceLocator)
    {
        serviceLocator.RegisterTypeWithTag<ViewModelBase, PersonCheckpointWidgetViewModel>(Descriptor.Tag);

        // Transient, so each widget view model resolved from the locator receives its own feed
        // instance, which its CloseAsync later disposes.
        serviceLocator.RegisterType<IEventFeed, EventFeed.ViewModels.EventFeed>(RegistrationType.Transient);
        serviceLocator.RegisterType<IPersonCheckpointSettingsProvider, PersonCheckpointSettingsProvider>();

        serviceLocator.RegisterType<EventControllerFactory>();
        
        // Links PersonCheckpointWidgetViewModel to its header view here and to its content view on
        // the next line.
        WidgetTemplates.Instance.AddHeaderTemplate<PersonCheckpointWidgetViewModel, PersonCheckpointHeaderView>();
        WidgetTemplates.Instance.AddContentTemplate<PersonCheckpointWidgetViewModel, PersonCheckpointWidgetView>();
    }
}
