/*
 * Exposes the motion detector's settings from the channel's analytics configuration to the view
 * and keeps the alarm level in step with them. When its parameter is initialised, it copies the
 * alarm level into a bindable property and passes the detector's minimum and maximum object sizes
 * to the base class. Later changes to that property, and the min/max size hooks, write values
 * straight back into the same detector object, so it always holds the edited state.
 */
using System.Linq;
using ConfigGUI.View.EditChannelModules.Module;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel
{
    public sealed class AnalyticsModuleMotionViewModel 
        : EditChannelModules.Module.ObjectedAnalyticsModuleBase<AnalyticsModuleMotion>
    {
        /// <summary>
        /// Resolved anew on every access. First throws InvalidOperationException if the channel has
        /// no Motion entry, and the cast throws if that entry's value is not
        /// MotionDetectorSettings.
        /// </summary>
        public override MotionDetectorSettings Detector => (MotionDetectorSettings) ChannelInfo.AnalyticsChannel
            .Analytics
            .Detectors
            .First(d => d.Key == AnalyticsDetectorType.Motion)
            .Value;

        #region BindingProperties

        private float _alarmLevel;
        public float AlarmLevel
        {
            get => _alarmLevel;
            set => this.RaisePropertyChanged(ref _alarmLevel, value);
        }

        #endregion

        public AnalyticsModuleMotionViewModel(AnalyticServiceHttp httpService) : base(httpService)
        {
        }

        protected override void ShapesOnRemove(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.ShapesOnRemove(sender, e);
            // Only the first removed item is mirrored into Shapes, so a removal of several items
            // drops just one of them here.
            var item = (RendaTra.ShapeRule)e.OldItems[0];
            Shapes.Remove(item);
        }
        
        protected override void OnParameterInitialized()
        {
            base.OnParameterInitialized();

            AlarmLevel = Detector.AlarmLevel;
            
            OnParameterObjectInitialized(Detector.MinObjectSize, Detector.MaxObjectSize);
            
            InitDetectorSettings();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            
            switch (propertyName)
            {
                case nameof(AlarmLevel):
                    // Each change is written to Detector at once; InternalApply repeats the same
                    // write.
                    Detector.AlarmLevel = AlarmLevel;
                    break;
            }
        }

        protected override void SetMinSize() => Detector.MinObjectSize = GetMinSize();

        protected override void SetMaxSize() => Detector.MaxObjectSize = GetMaxSize();
        
        protected override void InternalApply()
        {
            Detector.AlarmLevel = AlarmLevel;
        }
    }
}
