using System;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// The brightness and contrast a video cell shows its channel with (-100..100, 0 is none).
    /// </summary>
    public abstract class VideoCellDisplaySettings : NotifyObject, IDisposable
    {
        private int _brightness;
        private int _contrast;

        public int Brightness
        {
            get => _brightness;
            set
            {
                if (SetProperty(ref _brightness, value))
                    OnChanged();
            }
        }

        public int Contrast
        {
            get => _contrast;
            set
            {
                if (SetProperty(ref _contrast, value))
                    OnChanged();
            }
        }

        /// <summary>
        /// Sets both values without passing them on as a user's change.
        /// </summary>
        protected void Load(int brightness, int contrast)
        {
            _brightness = brightness;
            _contrast = contrast;
            OnPropertyChanged(nameof(Brightness));
            OnPropertyChanged(nameof(Contrast));
        }

        protected virtual void OnChanged()
        {
        }

        public virtual void Dispose()
        {
        }
    }
}
