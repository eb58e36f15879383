using Catel.IoC;
using Catel.MVVM;
using TelreRex.Client;
using TelreRex.Client.Models.Analytics;
using TelreRex.Client.SDK;
using TelreRex.EventHandling.ViewModels;

namespace TelreRex.EventHandling;

/// <summary>
/// The event-handling widget: the live and history lists of the enterprise server's escalated events,
/// capture and release with the escalation countdown.
/// </summary>
public class EventHandlingPlugin : IWidgetPlugin
{
    public void RegisterDependencies(IServiceLocator serviceLocator)
    {
        serviceLocator.RegisterTypeWithTag<ViewModelBase, EventHandlingWidgetViewModel>(Descriptor.Tag);
        // Transient: each widget gets its own feed, which its view model disposes.
        serviceLocator.RegisterType<IEventHandlingFeed, EventHandlingFeed>(RegistrationType.Transient);
        serviceLocator.RegisterType<IEnterpriseEventsFactory, EnterpriseEventsFactory>(RegistrationType.Transient);
        serviceLocator.RegisterType<IToDoListDictionaryService, ToDoListDictionaryService>();
        // Without an enterprise server the stub answers: not connected, no events.
        if (serviceLocator.IsTypeRegistered<IEnterpriseClientService>())
        {
            serviceLocator.RegisterType<IEnterpriseClientServiceWrapper, EnterpriseClientServiceWrapper>();
        }
        else
        {
            serviceLocator.RegisterType<IEnterpriseClientServiceWrapper, EnterpriseClientServiceWrapperStub>();
        }

        WidgetTemplates.Instance.AddHeaderTemplate<EventHandlingWidgetViewModel, Views.EventHandlingHeaderView>();
        WidgetTemplates.Instance.AddContentTemplate<EventHandlingWidgetViewModel, Views.EventHandlingWidgetView>();
    }

    public WidgetDescriptor Descriptor { get; } = new EventHandlingWidgetDescriptor();

    public Type PluginViewModelType { get; } = typeof(EventHandlingWidgetViewModel);

    public int Priority { get; } = 400;
}
