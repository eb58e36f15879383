/*
 * Plugs the general analytics-event feed into the client. Registration adds its view model under
 * the descriptor's tag, a transient IEventFeed implementation and the event controller factory. It
 * then binds the view model to its header and content views.
 */
using Catel.IoC;
using Catel.MVVM;
using TelreRex.Client;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.EventFeed.ViewModels;

namespace TelreRex.EventFeed;

public class EventFeedPlugin : IWidgetPlugin
{
    public void RegisterDependencies(IServiceLocator serviceLocator)
    {
        serviceLocator.RegisterTypeWithTag<ViewModelBase, EventFeedWidgetViewModel>(Descriptor.Tag);
        // Transient registration gives every resolution of IEventFeed its own instance, so feeds
        // do not share event state through the locator.
        serviceLocator.RegisterType<IEventFeed, ViewModels.EventFeed>(RegistrationType.Transient);
        serviceLocator.RegisterType<EventControllerFactory>();

        WidgetTemplates.Instance.AddHeaderTemplate<EventFeedWidgetViewModel, Views.EventFeedHeaderView>();
        WidgetTemplates.Instance.AddContentTemplate<EventFeedWidgetViewModel, Views.EventFeedWidgetView>();
    }

    public WidgetDescriptor Descriptor { get; } = new EventFeedWidgetDescriptor();

    /// <summary>
    /// Тип виджета, в котором задается конфигурация
    /// </summary>
    public Type PluginViewModelType { get; } = typeof(EventFeedWidgetViewModel);

    public int Priority { get; } = 700;
}
