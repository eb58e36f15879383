using Catel.IoC;
using Catel.MVVM;
using TelreRex.Client;
using TelreRex.Client.SDK;
using TelreRex.VideoPanel.ViewModels;

namespace TelreRex.VideoPanel
{
    /// <summary>
    /// Видеопанели: сетка панели с перетаскиванием камер, датчиков и пинов; избранные и сохранённые
    /// панели; профили, показывающие панели по таймеру или по событиям.
    /// </summary>
    public class VideoPanelPlugin : IWidgetPlugin
    {
        public void RegisterDependencies(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterTypeWithTag<ViewModelBase, VideoPanelWidgetViewModel>(Descriptor.Tag);
            // One profile set and one tree synchronizer for all video-panel widgets.
            serviceLocator.RegisterType<IVideoPanelProfilesService, VideoPanelProfilesService>();
            serviceLocator.RegisterType<VideoPanelTreeSynchronizer>();

            WidgetTemplates.Instance.AddHeaderTemplate<VideoPanelWidgetViewModel, Views.VideoPanelHeaderView>();
            WidgetTemplates.Instance.AddContentTemplate<VideoPanelWidgetViewModel, Views.VideoPanelWidgetView>();
        }

        public WidgetDescriptor Descriptor { get; } = new VideoPanelWidgetDescriptor();

        public Type PluginViewModelType { get; } = typeof(VideoPanelWidgetViewModel);

        public int Priority { get; } = 900;
    }
}
