/*
 * Shows one of two child view models for the multi-camera widget, a realtime feed or a settings
 * view, both built over the same injected event feed. On initialization the feed is bound to the
 * widget before the realtime child is created. Entering edit mode swaps in the settings child, and
 * leaving it swaps the realtime child back. Closing clears the child and disposes the feed.
 */
using Catel.Data;
using Catel.IoC;
using Catel.MVVM;
using TelreRex.Client.ViewModels;
using TelreRex.EventFeed.ViewModels;
using TelreRex.MultiCamera.Core;
using System.Threading.Tasks;

namespace TelreRex.MultiCamera.ViewModels
{
    public class MultiCameraWidgetViewModel : WidgetViewModelBase<MultiCameraWidget>
    {
        public static readonly PropertyData CurrentViewModelProperty = RegisterProperty<MultiCameraWidgetViewModel, IViewModel>(x => x.CurrentViewModel);

        private IEventFeed MultiCameraEventFeed { get; }

        public IViewModelFactory ViewModelFactory { get; }

        public IViewModel CurrentViewModel
        {
            get => GetValue<IViewModel>(CurrentViewModelProperty);
            private set => SetValue<IViewModel>(CurrentViewModelProperty, value);
        }

        protected override Task InitializeAsync()
        {
            // The feed has to be initialized with the widget before ShowRealtime hands it to the
            // child view model.
            MultiCameraEventFeed.Initialize(Widget);

            ShowRealtime();

            return base.InitializeAsync();
        }

        public MultiCameraWidgetViewModel(MultiCameraWidget widget, IEventFeed rulesEventFeed, IViewModelFactory viewModelFactory)
            : base(widget)
        {
            MultiCameraEventFeed = rulesEventFeed;

            ViewModelFactory = viewModelFactory ?? throw new System.ArgumentNullException(nameof(viewModelFactory));
        }

        protected override void Suspend()
        {
            base.Suspend();
        }

        private void ShowRealtime()
        {
            CurrentViewModel = ViewModelFactory.CreateViewModel<MultiCameraFeedViewModel>(MultiCameraEventFeed, null);
        }

        private void ShowSettings()
        {
            CurrentViewModel = ViewModelFactory.CreateViewModel<MultiCameraSettingsViewModel>(MultiCameraEventFeed, null);
        }

        protected override Task CloseAsync()
        {
            // The child is cleared first, then the feed it was built over is disposed.
            CurrentViewModel = null;
            MultiCameraEventFeed.Dispose();

            return base.CloseAsync();
        }

        protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Each change of edit mode creates a new child view model rather than reusing the
            // previous one.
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
