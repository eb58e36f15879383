/*
 * Hosts one child view model at a time in CurrentViewModel: the live code feed, or its settings
 * while the widget is in edit mode. InitializeAsync prepares the shared IEventFeed with the widget
 * and with the code and QR-verification analytics modules before the first feed view is created.
 * Each change of IsInEditMode destroys the current child and builds a new one. CloseAsync destroys
 * the child and then disposes the feed.
 */
using System;
using System.Threading.Tasks;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.EventFeed;
using TelreRex.EventFeed.ViewModels;
using TelreRex.UICommon;

namespace TelreRex.EventFeed
{
    public class QrCodeWidgetViewModel : WidgetViewModelBase<QrCodeWidget>
    {
        #region Properties

        public static readonly PropertyData CurrentViewModelProperty =
            RegisterProperty<QrCodeWidgetViewModel, IViewModel>(x => x.CurrentViewModel);

        /// <summary>
        /// Catel's ViewModelToModel ties this width to the model property of the same name.
        /// </summary>
        [ViewModelToModel]
        public double DeviceListWidth
        {
            get => GetValue<double>(DeviceListWidthProperty);
            set => SetValue(DeviceListWidthProperty, value);
        }

        public static readonly PropertyData DeviceListWidthProperty =
            RegisterProperty<QrCodeWidgetViewModel, double>(x => x.DeviceListWidth);

        public IViewModel CurrentViewModel
        {
            get => GetValue<IViewModel>(CurrentViewModelProperty);
            private set => SetValue(CurrentViewModelProperty, value);
        }

        private IEventFeed EventFeed { get; }

        private IViewModelFactory ViewModelFactory { get; }

        #endregion

        #region .ctor

        public QrCodeWidgetViewModel(QrCodeWidget widget, IEventFeed codeEventFeed, IViewModelFactory viewModelFactory)
            : base(widget)
        {
            EventFeed = codeEventFeed ?? throw new ArgumentNullException(nameof(codeEventFeed));
            ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
        }

        protected override Task InitializeAsync()
        {
            // The feed must hold the widget before ShowRealtime runs, because the QrCodeViewModel
            // constructor reads EventFeed.Widget for its modes.
            EventFeed.Initialize(Widget);
            EventFeed.TrackAnalyticsConnection(AnalyticsModules.CodeDetector, AnalyticsModules.QRVerificationDetector);
            ShowRealtime();

            return base.InitializeAsync();
        }

        protected override void Suspend()
        {
            base.Suspend();

            // Only the live feed is suspended; a settings view is left as it is.
            if (CurrentViewModel is QrCodeViewModel qr)
            {
                qr.Suspend();
            }
        }

        #endregion

        #region Private methods

        private void ShowRealtime()
        {
            // The old child is destroyed before its replacement is made, so only one child exists
            // over the feed at a time.
            var viewmodel = CurrentViewModel;
            viewmodel?.Destroy();

            var model = ViewModelFactory.CreateViewModel<QrCodeViewModel>(EventFeed);
            CurrentViewModel = model;
        }

        private void ShowSettings()
        {
            var viewmodel = CurrentViewModel;
            viewmodel?.Destroy();

            var settingsViewModel = ViewModelFactory.CreateViewModel<QrCodeSettingsViewModel>(EventFeed);
            // The settings view gets the widget after creation, since the factory receives only
            // the feed.
            settingsViewModel.Widget = Widget;
            CurrentViewModel = settingsViewModel;
        }

        #endregion

        protected override Task CloseAsync()
        {
            var viewmodel = CurrentViewModel;
            viewmodel?.Destroy();
            // The child is destroyed and cleared before the feed it was built on is disposed.
            CurrentViewModel = null;

            EventFeed.Dispose();

            return base.CloseAsync();
        }

        protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Each toggle builds a fresh child, so the live view shown after leaving settings is a
            // new instance.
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
