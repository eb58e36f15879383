using Catel.IoC;
using Catel.MVVM;
using TelreRex.Client;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.ObjectMap.EventsOnMap;
using TelreRex.ObjectMap.ViewModels;

namespace TelreRex.ObjectMap
{
    /// <summary>
    /// Карта объекта: карты с камерами, пинами и переходами, их редактор, всплывающее видео камеры,
    /// события на карте.
    /// </summary>
    public class ObjectMapPlugin : IWidgetPlugin
    {
        public void RegisterDependencies(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterTypeWithTag<ViewModelBase, ObjectMapWidgetViewModel>(Descriptor.Tag);
            serviceLocator.RegisterType<IObjectMapProvider, ObjectMapProvider>();
            // Runs before the client's own registration, which only fills in its stub when none is set.
            serviceLocator.RegisterType<IEventsOnMapFactory, EventsOnMapFactory>();

            WidgetTemplates.Instance.AddHeaderTemplate<ObjectMapWidgetViewModel, Views.ObjectMapWidgetHeaderView>();
            WidgetTemplates.Instance.AddContentTemplate<ObjectMapWidgetViewModel, Views.ObjectMapWidgetView>();
        }

        public WidgetDescriptor Descriptor { get; } = new ObjectMapWidgetDescriptor();

        public Type PluginViewModelType { get; } = typeof(ObjectMapWidgetViewModel);

        public int Priority { get; } = 200;
    }
}
