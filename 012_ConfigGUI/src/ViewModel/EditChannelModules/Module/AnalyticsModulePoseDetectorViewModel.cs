/*
 * Edits the pose detector settings of one analytics channel: which poses to detect, reaction time,
 * threshold, sensitivity and the minimum and maximum human size. OnParameterInitialized unpacks
 * the channel from Parameter and loads the stored detector values into bindable properties. After
 * that, pose check boxes and reaction time changes are written back at once through SetPoses,
 * while threshold, sensitivity and shapes are written only in InternalApply. Detector is looked up
 * in the channel's detector collection on every access, so it sees the copy SetPoses last stored.
 */
using ConfigGUI.View.EditChannelModules.Module;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using System;
using System.Linq;

namespace ConfigGUI.ViewModel.EditChannelModules.Module
{
    class AnalyticsModulePoseDetectorViewModel : ObjectedAnalyticsModuleBase<AnalyticsModulePoseDetectorView>
    {
        private bool _isSkeletonTrackingEnabled;

        private float _threshold;
        private PersonPose _personPose;
        private bool _isStanding;
        private bool _isSquatting;
        private bool _isLying;
        private float _reactionTime;
        private float _reactionTimeSeconds;

        public bool IsSkeletonTrackingEnabled
        {
            get => _isSkeletonTrackingEnabled;
            set => RaisePropertyChanged(ref _isSkeletonTrackingEnabled, value);
        }

        /// <summary>
        /// First throws if there is no pose detector entry, so ChannelInfo must be set and hold one
        /// before any member that reads Detector runs.
        /// </summary>
        public override PoseDetectorSettings Detector => (PoseDetectorSettings)ChannelInfo.AnalyticsChannel.Analytics.Detectors.First(d => d.Key == AnalyticsDetectorType.PoseDetector).Value;

        public float Threshold
        {
            get => _threshold;
            set => RaisePropertyChanged(ref _threshold, value);
        }

        public PersonPose PersonPose
        {
            get => _personPose;
            set => RaisePropertyChanged(ref _personPose, value);
        }

        public bool IsStanding
        {
            get => _isStanding;
            set
            {
                // Checking always adds the flag. Unchecking clears it only while another pose is
                // still checked; otherwise the setter returns without raising, so the last checked
                // pose can't be unchecked.
                if (value)
                {
                    PersonPose |= PersonPose.Standing;
                }
                else if (IsLying || IsSquatting)
                {
                    PersonPose &= ~PersonPose.Standing;
                }
                else
                {
                    return;
                }

                RaisePropertyChanged(ref _isStanding, value);
            }
        }

        public bool IsSquatting
        {
            get => _isSquatting;
            set
            {
                if (value)
                {
                    PersonPose |= PersonPose.Squatting;
                }
                else if (IsStanding || IsLying)
                {
                    PersonPose &= ~PersonPose.Squatting;
                }
                else
                {
                    return;
                }

                RaisePropertyChanged(ref _isSquatting, value);
            }
        }

        public bool IsLying
        {
            get => _isLying;
            set
            {
                if (value)
                {
                    PersonPose |= PersonPose.Lying;
                }
                else if (IsStanding || IsSquatting)
                {
                    PersonPose &= ~PersonPose.Lying;
                }
                else
                {
                    return;
                }

                RaisePropertyChanged(ref _isLying, value);
            }
        }

        public float ReactionTime
        {
            get => _reactionTime;
            set => RaisePropertyChanged(ref _reactionTime, value);
        }

        public float ReactionTimeSeconds
        {
            get => _reactionTimeSeconds;
            set => RaisePropertyChanged(ref _reactionTimeSeconds, value);
        }

        /// <summary>
        /// Maps stored seconds back to the scale used by ReactionTime, the reverse of the table in
        /// OnPropertyChanged; for example, 2 seconds gives 30. Any other duration gives 3.
        /// </summary>
        private float GetReactionTimeFloat(double d)
        {
            return d switch
            {
                0.1 => 1,
                0.5 => 10,
                1 => 20,
                2 => 30,
                3 => 40,
                5 => 50,
                10 => 60,
                _ => 3
            };
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            switch (propertyName)
            {
                // A pose toggle stores the new flag set at once and keeps the reaction time
                // already stored in the detector.
                case nameof(IsStanding) or 
                     nameof(IsLying) or 
                     nameof(IsSquatting):
                    SetPoses(PersonPose, Detector.ReactionTime);
                    break;

                case nameof(ReactionTime):
                    // Converts the scale value to seconds, so 30 becomes 2. A value outside the
                    // table leaves ReactionTimeSeconds as it was, and that old value is what gets
                    // stored.
                    float? seconds = ReactionTime switch
                    {
                        1 => 0.1f,
                        10 => 0.5f,
                        20 => 1f,
                        30 => 2f,
                        40 => 3f,
                        50 => 5f,
                        60 => 10f,
                        _ => null
                    };

                    if (seconds.HasValue)
                    {
                        ReactionTimeSeconds = seconds.Value;
                    }

                    // Keeps the stored poses and replaces only the reaction time.
                    SetPoses(Detector.Poses, TimeSpan.FromSeconds(ReactionTimeSeconds));
                    break;
            }
        }

        protected override void OnParameterInitialized()
        {
            base.OnParameterInitialized();

            // Parameter must be a (ChannelInfo, ISaveSettingsProvider, ImageSize) tuple.
            // ChannelInfo is assigned first because Detector reads through it.
            var (info, provider, _) = ((ChannelInfo, ISaveSettingsProvider, ImageSize))Parameter!;
            ChannelInfo = info;

            // The backing fields are assigned directly, so the ReactionTime branch of
            // OnPropertyChanged, which would rewrite the detector, does not run while loading.
            _reactionTime = GetReactionTimeFloat(Detector.ReactionTime.TotalSeconds);
            ReactionTimeSeconds = (float)Detector.ReactionTime.TotalSeconds;
            _threshold = Detector.Threshold;
            PersonPose = Detector.Poses;

            // Derives each check box from the loaded flags. For Squatting and Lying, IsSquatting
            // and IsLying become true and IsStanding stays false.
            IsStanding = (PersonPose & PersonPose.Standing) != 0;
            IsSquatting = (PersonPose & PersonPose.Squatting) != 0;
            IsLying = (PersonPose & PersonPose.Lying) != 0;

            OnParameterObjectInitialized(Detector.MinHumanSize, Detector.MaxHumanSize);
            IsSkeletonTrackingEnabled = ChannelInfo.AnalyticsChannel.Analytics.Analyse.SkeletonTracking;
        }

        protected override void SetMinSize()
        {
            // Writes into the settings object currently stored in the channel, not into a new
            // copy.
            Detector.MinHumanSize = GetMinSize();
        }

        protected override void SetMaxSize()
        {
            Detector.MaxHumanSize = GetMaxSize();
        }

        protected override void InternalApply()
        {
            // Nothing is applied until the shape editor figure exists.
            if (_constructorFigure is null) return;

            Shapes = _constructorFigure.Shapes;
            // Threshold is written before SetPoses because SetPoses copies it from the old object.
            // Sensitivity is written afterwards so it lands on the new copy.
            Detector.Threshold = Threshold;
            SetPoses(PersonPose, TimeSpan.FromSeconds(ReactionTimeSeconds));
            Detector.Sensitivity = Sensitivity;
        }

        /// <summary>
        /// The poses and the reaction time are set only when the settings are made, so a new copy
        /// goes into the channel.
        /// </summary>
        private void SetPoses(PersonPose poses, TimeSpan reactionTime)
        {
            var d = Detector;
            // Replaces the entry instead of editing the current object, so later reads of Detector
            // return this new instance. Only the properties listed here carry over.
            ChannelInfo.AnalyticsChannel.Analytics.Detectors[AnalyticsDetectorType.PoseDetector] = new PoseDetectorSettings
            {
                Engine = d.Engine, Sensitivity = d.Sensitivity, Classifier = d.Classifier, MinHumanSize = d.MinHumanSize,
                MaxHumanSize = d.MaxHumanSize, Poses = poses, Threshold = d.Threshold, ReactionTime = reactionTime
            };
        }

        /// <summary>
        /// Only passes the HTTP service to the base class.
        /// </summary>
        public AnalyticsModulePoseDetectorViewModel(AnalyticServiceHttp httpService) : base(httpService)
        {
        }
    }
}
