using Catel.IoC;
using Catel.MVVM;
using TelreRex.AlarmMonitor.ViewModels;
using TelreRex.Client;
using TelreRex.Client.SDK;

namespace TelreRex.AlarmMonitor
{
    /// <summary>
    /// Монитор тревог: по событию правила выбранного профиля показывает канал в ячейке на заданное
    /// время, повторное событие продлевает показ; редактор профилей по каналам и пинам; звук.
    /// </summary>
    public class AlarmMonitorPlugin : IWidgetPlugin
    {
        public void RegisterDependencies(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterTypeWithTag<ViewModelBase, AlarmMonitorWidgetViewModel>(Descriptor.Tag);
            // One set of profiles for every alarm-monitor widget, saved with the user's settings.
            serviceLocator.RegisterType<IAlarmMonitorProfilesService, AlarmMonitorProfilesService>();

            WidgetTemplates.Instance.AddHeaderTemplate<AlarmMonitorWidgetViewModel, Views.AlarmMonitorHeaderView>();
            WidgetTemplates.Instance.AddContentTemplate<AlarmMonitorWidgetViewModel, Views.AlarmMonitorWidgetView>();
        }

        public WidgetDescriptor Descriptor { get; } = new AlarmMonitorWidgetDescriptor();

        public Type PluginViewModelType { get; } = typeof(AlarmMonitorWidgetViewModel);

        public int Priority { get; } = 300;
    }
}
