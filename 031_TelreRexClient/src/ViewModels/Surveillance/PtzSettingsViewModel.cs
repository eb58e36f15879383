/*
 * View model for the PTZ speed setting. The constructor loads the session's current pan-tilt speed
 * without writing it back. Each later change to PanTiltAndZoomSpeed rebuilds the session's
 * preferences and persists them through the preferences manager. BackCommand only raises
 * BackCommandInvoked for the owner to handle.
 */
using System;
using Catel;
using Catel.Data;
using Catel.MVVM;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels.Surveillance
{
    /// <summary>
    /// Настройки PTZ.
    /// </summary>
    public class PtzSettingsViewModel : ViewModelBase
    {
        #region Properties

        /// <summary>
        /// Nonzero while a monitor from CreateIgnorePropertyChangedMonitor is open;
        /// OnPropertyChanged then skips writing preferences.
        /// </summary>
        private int _ignorePropertyChangedCounter;

        public event EventHandler BackCommandInvoked;

        /// <summary>
        ///     Registers the pan, tilt and zoom speed property.
        /// </summary>
        public static readonly PropertyData PanTiltAndZoomSpeedProperty = RegisterProperty<PtzSettingsViewModel, double>(
            x => x.PanTiltAndZoomSpeed);

        public double PanTiltAndZoomSpeed
        {
            get => GetValue<double>(PanTiltAndZoomSpeedProperty);
            set => SetValue(PanTiltAndZoomSpeedProperty, value);
        }

        public Command BackCommand { get; }

        /// <summary>
        /// The counter is raised when the token is created and lowered when it is disposed, so
        /// nested monitors keep suppression until the outermost one ends.
        /// </summary>
        private IDisposable CreateIgnorePropertyChangedMonitor()
        {
            return new DisposableToken(this,
                token => { System.Threading.Interlocked.Increment(ref _ignorePropertyChangedCounter); },
                token => { System.Threading.Interlocked.Decrement(ref _ignorePropertyChangedCounter); });
        }

        private IPtzSession PtzSession { get; }
        
        private PtzUserPreferencesManager PreferencesManager { get; }
        
        #endregion Properties

        #region Constructors and Destructor

        public PtzSettingsViewModel(IPtzSession ptzSession, PtzUserPreferencesManager preferencesManager)
        {
            PtzSession = ptzSession ?? throw new ArgumentNullException(nameof(ptzSession));
            PreferencesManager = preferencesManager ?? throw new ArgumentNullException(nameof(preferencesManager));
            
            // Without the monitor, loading the stored speed would trigger a save of that same
            // value.
            using (CreateIgnorePropertyChangedMonitor())
            {
                PanTiltAndZoomSpeed = ptzSession.PtzUserPreferences.PanTiltSpeed;
            }

            BackCommand = new Command(() =>
            {
                BackCommandInvoked?.Invoke(this, EventArgs.Empty);
            });
        }

        protected override void OnPropertyChanged(AdvancedPropertyChangedEventArgs args)
        {
            if (_ignorePropertyChangedCounter == 0)
            {
                switch (args.PropertyName)
                {
                    case nameof(PanTiltAndZoomSpeed):
                        // The double is truncated to int and used for both speed arguments, e.g.
                        // 3.7 becomes 3 for both.
                        PtzSession.PtzUserPreferences = new PtzUserPreferences((int)PanTiltAndZoomSpeed, (int)PanTiltAndZoomSpeed, false);
                        // The preferences are stored per source marker together with the session's
                        // defaults.
                        PreferencesManager.Set(PtzSession.SourceMarker, PtzSession.PtzUserPreferences, PtzSession.DefaultUserPreferences);
                        break;
                }
            }

            base.OnPropertyChanged(args);
        }

        #endregion Constructors and Destructor
    }
}
