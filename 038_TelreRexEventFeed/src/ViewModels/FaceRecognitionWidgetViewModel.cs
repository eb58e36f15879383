/*
 * Hosts a face recognition widget whose content switches between a realtime view model and a
 * settings view model, both built by the factory around the same event feed. Initialization binds
 * the feed to the widget, tracks its face recognition analytics connection and shows the realtime
 * view. Toggling edit mode swaps the views, suspending closes any expanded event, and closing
 * clears the content and then disposes the feed.
 */
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using System;
using System.Threading.Tasks;

namespace TelreRex.EventFeed.ViewModels
{
    public class FaceRecognitionWidgetViewModel : WidgetViewModelBase<FaceRecognitionWidget>
    {
        public static readonly PropertyData CurrentViewModelProperty = RegisterProperty<FaceRecognitionWidgetViewModel, IViewModel>(x => x.CurrentViewModel);
        public static readonly PropertyData DeviceListWidthProperty = RegisterProperty<FaceRecognitionWidgetViewModel, double>(x => x.DeviceListWidth);
        
        /// <summary>
        /// Catel mirrors this value onto the model's property of the same name, so a change here
        /// reaches the model.
        /// </summary>
        [ViewModelToModel]
        public double DeviceListWidth
        {
            get => GetValue<double>(DeviceListWidthProperty);
            set => SetValue(DeviceListWidthProperty, value);
        }

        public IViewModel CurrentViewModel 
        { 
            get => GetValue<IViewModel>(CurrentViewModelProperty);
            // The setter is private, so only ShowRealtime, ShowSettings and CloseAsync change the
            // shown view.
            private set => SetValue(CurrentViewModelProperty, value); 
        }

        private IEventFeed FaceRecognition { get; }
        private IViewModelFactory ViewModelFactory { get; }

        public FaceRecognitionWidgetViewModel(
            FaceRecognitionWidget widget,
            IEventFeed faceRecognition, 
            IViewModelFactory viewModelFactory)  : base(widget)
        {
            FaceRecognition = faceRecognition ?? throw new ArgumentNullException(nameof(faceRecognition));
            ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
        }

        protected override Task InitializeAsync() 
        {
            // The feed is bound to the widget before ShowRealtime builds a view model from it.
            FaceRecognition.Initialize(Widget);
            FaceRecognition.TrackAnalyticsConnection([AnalyticsModules.FaceRecognition]);
            ShowRealtime();
            return base.InitializeAsync();
        }

        protected override void Suspend()
        {
            base.Suspend();
            // Only the realtime view has expanded events, so nothing is closed while settings are
            // shown.
            if (CurrentViewModel is FaceRecognitionViewModel viewModel)
            {
                viewModel.CloseExpandedEvent();
            }
        }

        private void ShowRealtime()
        {
            CurrentViewModel = ViewModelFactory.CreateViewModel<FaceRecognitionViewModel>(FaceRecognition);
        }

        private void ShowSettings()
        {
            var vm = ViewModelFactory.CreateViewModel<FaceRecognitionSettingsViewModel>(FaceRecognition);
            // Unlike the realtime view model, the settings view model is also handed the widget.
            vm.Widget = Widget;
            CurrentViewModel = vm;
        }

        protected override Task CloseAsync() 
        {
            // The content is cleared before the feed it was built on is disposed.
            CurrentViewModel = null;
            FaceRecognition.Dispose();
            return base.CloseAsync();
        }
        protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.PropertyName == nameof(IsInEditMode))
            {
                // Entering edit mode shows settings, and leaving it builds a fresh realtime view
                // model each time rather than reusing the earlier one.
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
