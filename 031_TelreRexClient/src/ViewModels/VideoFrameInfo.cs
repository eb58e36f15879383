using System;
using System.Windows.Media.Imaging;
using TelreRex.Play.Rendering;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// The frame a video cell shows: its picture, its time and whether it carries an alarm. Clear
    /// empties the cell.
    /// </summary>
    public class VideoFrameInfo : NotifyObject
    {
        private BitmapSource _image;
        private DateTime _timestamp;
        private bool _hasAlarm;
        private bool _showDelayPlot;

        public BitmapSource Image
        {
            get => _image;
            private set => SetProperty(ref _image, value);
        }

        public DateTime Timestamp
        {
            get => _timestamp;
            private set => SetProperty(ref _timestamp, value);
        }

        public bool HasAlarm
        {
            get => _hasAlarm;
            private set => SetProperty(ref _hasAlarm, value);
        }

        /// <summary>
        /// The cell shows the delay plot of its frames over the picture.
        /// </summary>
        public bool ShowDelayPlot
        {
            get => _showDelayPlot;
            set => SetProperty(ref _showDelayPlot, value);
        }

        public void Update(FrameRenderingData<BitmapSource> data)
        {
            if (data == null)
                return;

            Timestamp = data.FrameTimestamp;
            HasAlarm = data.HasAlarm;
            Image = data.Image;
        }

        public void Clear()
        {
            Image = null;
            HasAlarm = false;
            Timestamp = default;
        }
    }
}
