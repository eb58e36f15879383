/*
 * Hosts the wagon-number widget and swaps its content between a realtime event view and a settings
 * view as edit mode toggles. The event feed passed in is initialized for the widget and set to
 * track the wagon recognition analytics connection. It is shared with whichever view model is
 * current and is disposed when the widget closes.
 */
using System;
using System.Threading.Tasks;
using Catel.Data;
using Catel.MVVM;
using Catel.Services;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.UICommon;

namespace TelreRex.EventFeed.ViewModels
{
    public class WagonNumberWidgetViewModel : WidgetViewModelBase<WagonNumberWidget>
    {
        /// <summary>
        /// Holds the view model shown in the widget; it stays null until InitializeAsync shows the
        /// realtime view.
        /// </summary>
        public static readonly PropertyData CurrentViewModelProperty = RegisterProperty<WagonNumberWidgetViewModel, IViewModel>(x => x.CurrentViewModel, null);

        public static readonly PropertyData DeviceListWidthProperty = RegisterProperty<WagonNumberWidgetViewModel, double>(x => x.DeviceListWidth);

        /// <summary>
        /// ViewModelToModel ties this value to the same-named property of the widget model.
        /// </summary>
        [ViewModelToModel]
        public double DeviceListWidth
        {
            get => GetValue<double>(DeviceListWidthProperty);
            set => SetValue(DeviceListWidthProperty, value);
        }

        public WagonNumberWidgetViewModel(WagonNumberWidget widget, IEventFeed wagonEventFeed, IViewModelFactory viewModelFactory) : base(widget)
        {
            WagonEventFeed = wagonEventFeed ?? throw new ArgumentNullException(nameof(wagonEventFeed));
            ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
        }

        public IViewModel? CurrentViewModel
        {
            get => GetValue<IViewModel>(CurrentViewModelProperty);
            private set => SetValue(CurrentViewModelProperty, value);
        }

        private IEventFeed WagonEventFeed { get; }
        private IViewModelFactory ViewModelFactory { get; }

        protected override Task InitializeAsync()
        {
            // The feed is initialized with the widget before tracking starts and before the
            // realtime view is created with it.
            WagonEventFeed.Initialize(Widget);
            WagonEventFeed.TrackAnalyticsConnection(AnalyticsModules.WagonRecognition);

            ShowRealtime();

            return base.InitializeAsync();
        }

        protected override void Suspend()
        {
            base.Suspend();

            // Only the realtime view is suspended; a settings view is left as it is.
            if (CurrentViewModel is WagonNumberViewModel currentViewModel)
            {
                currentViewModel.Suspend();
            }
        }

        private void ShowRealtime()
        {
            // The previous view model is destroyed before being replaced, so only one content view
            // is alive at a time.
            CurrentViewModel?.Destroy();
            CurrentViewModel = ViewModelFactory.CreateViewModel<WagonNumberViewModel>(WagonEventFeed);
        }

        private void ShowSettings()
        {
            CurrentViewModel?.Destroy();
            WagonNumberSettingsViewModel viewModel = ViewModelFactory.CreateViewModel<WagonNumberSettingsViewModel>(WagonEventFeed);
            // The settings view gets the widget assigned after creation, unlike the realtime view.
            viewModel.Widget = Widget;
            CurrentViewModel = viewModel;
        }
        protected override Task CloseAsync()
        {
            // Content is destroyed and cleared before the shared feed is disposed, since the
            // content still holds that feed.
            CurrentViewModel?.Destroy();
            CurrentViewModel = null;
            WagonEventFeed.Dispose();

            return base.CloseAsync();
        }

        protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Entering edit mode shows settings; leaving it builds a fresh realtime view and
            // destroys the settings view.
            if (e.PropertyName == nameof(IsInEditMode))
            {
                if (IsInEditMode)
                {
                    ShowSettings();
                }
                else
                {
                    ShowRealtime();
                }
            }
        }
    }
}
