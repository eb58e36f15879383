using Catel.IoC;
using Catel.MVVM;
using TelreRex.Client;
using TelreRex.Client.SDK;
using TelreRex.Reports.ViewModels;

namespace TelreRex.Reports
{
    /// <summary>
    /// Отчёты: посетители (графики, CSV, изображение, печать), подсчёт посетителей, тепловая карта
    /// над кадром архива (PNG), активность оборудования.
    /// </summary>
    public class ReportsPlugin : IWidgetPlugin
    {
        public void RegisterDependencies(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterTypeWithTag<ViewModelBase, ReportsWidgetViewModel>(Descriptor.Tag);
            // One set of heat-map display choices for all heat-map reports while the client runs.
            serviceLocator.RegisterType<HeatMaps.HeatMapPresentationParams>(RegistrationType.Singleton);
            serviceLocator.RegisterType<PeopleCounter.ICounterReportSaveSettingsService, PeopleCounter.CounterReportSaveSettingsService>(RegistrationType.Transient);

            WidgetTemplates.Instance.AddHeaderTemplate<ReportsWidgetViewModel, Views.ReportsHeaderView>();
            WidgetTemplates.Instance.AddContentTemplate<ReportsWidgetViewModel, Views.ReportsView>();
        }

        public WidgetDescriptor Descriptor { get; } = new ReportsWidgetDescriptor();

        public Type PluginViewModelType { get; } = typeof(ReportsWidgetViewModel);

        public int Priority { get; } = 150;
    }
}
