/*
 * Plugs the car-plate widget into the client. Registration puts the view model in the service
 * locator under the descriptor's tag and adds the event controller factory and an alarm assistant.
 * It then binds the view model to its header and content views. The alarm assistant is registered
 * as a factory, so the recognition service is resolved when the assistant is resolved, not while
 * this method runs.
 */
using Catel.IoC;
using Catel.MVVM;
using TelreRex.Client;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.EventFeed.ViewModels;
using TelreRex.EventFeed.Views;

namespace TelreRex.EventFeed;

public class CarNumberPlugin : IWidgetPlugin
{
    public void RegisterDependencies(IServiceLocator serviceLocator)
    {
        // Descriptor is set by its property initializer, so its Tag is already available when this
        // method runs.
        serviceLocator.RegisterTypeWithTag<ViewModelBase, CarNumberWidgetViewModel>(Descriptor.Tag);
        serviceLocator.RegisterType<EventControllerFactory>();
        // The plate feed reads its alarms through the car recognitions of its channels.
        serviceLocator.RegisterType<ICarAlarmEventAssistant>((typeFactory, _) =>
            new CarAlarmAssistant(serviceLocator.ResolveType<ICarRecognitionService>().GetActiveRecognizers));
        // Both templates are keyed by CarNumberWidgetViewModel, which links the header and content
        // views to the view model registered above.
        WidgetTemplates.Instance.AddHeaderTemplate<CarNumberWidgetViewModel, CarNumberHeaderView>();
        WidgetTemplates.Instance.AddContentTemplate<CarNumberWidgetViewModel, CarNumberWidgetView>();
    }

    public WidgetDescriptor Descriptor { get; } = new CarNumberWidgetDescriptor();

    /// <summary>
    /// Тип виджета, в котором задается конфигурация
    /// </summary>
    public Type PluginViewModelType { get; } = typeof(CarNumberWidgetViewModel);

    /// <summary>
    /// The plate widget reports 500, the face widget 600 and the general feed 700.
    /// </summary>
    public int Priority { get; } = 500;
}
