using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.ViewModels;

namespace TelreRex.Reports.ViewModels
{
    /// <summary>
    /// Lists the reports (people counter, unique visitors, heat map, device activity) and shows the
    /// main view model of the one selected.
    /// </summary>
    public class ReportsWidgetViewModel : WidgetViewModelBase<ReportsWidget>
    {
        public static readonly PropertyData SelectedReportProperty =
            RegisterProperty<ReportsWidgetViewModel, ReportItem>(x => x.SelectedReport);

        public static readonly PropertyData CurrentViewModelProperty =
            RegisterProperty<ReportsWidgetViewModel, IViewModel>(x => x.CurrentViewModel);

        private IViewModelFactory ViewModelFactory { get; }

        public IReadOnlyList<ReportItem> Reports { get; } =
            [new CounterReport(), new VisitorsReport(), new HeatMapReport(), new DeviceActivityReport()];

        public ReportItem SelectedReport
        {
            get => GetValue<ReportItem>(SelectedReportProperty);
            set => SetValue(SelectedReportProperty, value);
        }

        public IViewModel CurrentViewModel
        {
            get => GetValue<IViewModel>(CurrentViewModelProperty);
            private set => SetValue(CurrentViewModelProperty, value);
        }

        public override bool CanEdit => false;

        public ReportsWidgetViewModel(ReportsWidget widget, IViewModelFactory viewModelFactory) : base(widget)
        {
            ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
        }

        protected override Task InitializeAsync()
        {
            SelectedReport = Reports.FirstOrDefault(x => x.Name == Widget.SelectedReport) ?? Reports[0];
            return base.InitializeAsync();
        }

        protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.PropertyName != nameof(SelectedReport) || SelectedReport is null)
                return;

            Widget.SelectedReport = SelectedReport.Name;
            var oldViewModel = CurrentViewModel;
            CurrentViewModel = ViewModelFactory.CreateViewModel(SelectedReport.MainViewModelType, null);
            _ = oldViewModel?.CloseViewModelAsync(false);
        }

        protected override Task CloseAsync()
        {
            _ = CurrentViewModel?.CloseViewModelAsync(false);
            CurrentViewModel = null;
            return base.CloseAsync();
        }
    }
}
