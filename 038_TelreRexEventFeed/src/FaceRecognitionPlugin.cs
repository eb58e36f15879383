/*
 * Plugs the face-recognition widget into the client. Registration adds its view model under the
 * descriptor's tag and the event controller factory. It then binds the view model to its header
 * and content views, with a priority of 600.
 */
using Catel.IoC;
using Catel.MVVM;
using TelreRex.Client;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.EventFeed.ViewModels;
using TelreRex.EventFeed.Views;

namespace TelreRex.EventFeed;

public class FaceRecognitionPlugin : IWidgetPlugin
{
    public void RegisterDependencies(IServiceLocator serviceLocator)
    {
        // The descriptor's Tag is available here because Descriptor is set by its property
        // initializer.
        serviceLocator.RegisterTypeWithTag<ViewModelBase, FaceRecognitionWidgetViewModel>(Descriptor.Tag);
        serviceLocator.RegisterType<EventControllerFactory>();
        WidgetTemplates.Instance.AddHeaderTemplate<FaceRecognitionWidgetViewModel, FaceRecognitionHeaderView>();
        WidgetTemplates.Instance.AddContentTemplate<FaceRecognitionWidgetViewModel, FaceRecognitionWidgetView>();
    }

    public WidgetDescriptor Descriptor { get; } = new FaceRecognitionWidgetDescriptor();

    /// <summary>
    /// Тип виджета, в котором задается конфигурация
    /// </summary>
    public Type PluginViewModelType { get; } = typeof(FaceRecognitionWidgetViewModel);

    public int Priority { get; } = 600;
}
