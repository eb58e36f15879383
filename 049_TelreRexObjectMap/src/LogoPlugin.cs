using Catel.IoC;
using Catel.MVVM;
using TelreRex.Client;
using TelreRex.Client.SDK;
using TelreRex.ObjectMap.ViewModels;

namespace TelreRex.ObjectMap
{
    /// <summary>
    /// Логотип: виджет без настроек.
    /// </summary>
    public class LogoPlugin : IWidgetPlugin
    {
        public void RegisterDependencies(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterTypeWithTag<ViewModelBase, LogoWidgetViewModel>(Descriptor.Tag);

            WidgetTemplates.Instance.AddHeaderTemplate<LogoWidgetViewModel, Views.LogoHeaderView>();
            WidgetTemplates.Instance.AddContentTemplate<LogoWidgetViewModel, Views.LogoWidgetView>();
        }

        public WidgetDescriptor Descriptor { get; } = new LogoWidgetDescriptor();

        public Type PluginViewModelType { get; } = typeof(LogoWidgetViewModel);

        public int Priority { get; } = 100;
    }
}
