/*
 * An Image that steps its Source through a collection of frames on a dispatcher timer while
 * IsAnimating is true, and shows a still Label image otherwise. Changes to the dependency
 * properties drive the timer: Interval updates its period, Frames restarts playback from the first
 * frame, and IsAnimating starts the timer or stops it and puts Label back. Each tick shows the
 * next frame. A tick stops the timer itself once the control is unloaded or animation has been
 * switched off.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace TelreRex.UICommon
{
    /// <summary>
    /// Gif播放控件
    /// </summary>
    public class GifImage : Image
    {
        /// <summary>
        /// 帧间隔，默认200毫秒
        /// </summary>
        public TimeSpan Interval
        {
            get => (TimeSpan)GetValue(IntervalProperty);
            set => SetValue(IntervalProperty, value);
        }

        public static readonly DependencyProperty IntervalProperty =
            DependencyProperty.Register("Interval",
                typeof(TimeSpan), typeof(GifImage),
                new PropertyMetadata(TimeSpan.FromMilliseconds(200D)));

        /// <summary>
        /// Label is the still image shown whenever animation is off.
        /// </summary>
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label",
            typeof(BitmapSource), typeof(GifImage));

        /// <summary>
        /// 帧集合
        /// </summary>
        public ObservableCollection<BitmapSource>? Frames
        {
            get => (ObservableCollection<BitmapSource>?)GetValue(FramesProperty);
            set => SetValue(FramesProperty, value);
        }

        /// <summary>
        /// 是否处于播放状态
        /// </summary>
        public bool IsAnimating
        {
            get => (bool)GetValue(IsAnimatingProperty);
            set => SetValue(IsAnimatingProperty, value);
        }

        public BitmapSource? Label
        {
            get => (BitmapSource)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public static readonly DependencyProperty IsAnimatingProperty =
            DependencyProperty.Register("IsAnimating", typeof(bool), typeof(GifImage));

        public static readonly DependencyProperty FramesProperty =
            DependencyProperty.Register("Frames", typeof(ObservableCollection<BitmapSource>), typeof(GifImage));

        readonly DispatcherTimer _timer;
        int _currentIndex = 0;
        bool _isUnloaded = false;

        public GifImage()
        {
            // At construction this reads the 200 ms default, because values set in XAML arrive
            // later through OnPropertyChanged.
            _timer = new DispatcherTimer { Interval = Interval };
            _timer.Tick += TimerTick;
            Loaded += (sender, args) => { _isUnloaded = false; };
            // Unloading does not stop the timer directly; the next tick sees this flag and stops
            // it.
            Unloaded += (sender, args) => { _isUnloaded = true; };
        }

        void TimerTick(object? sender, EventArgs e)
        {
            if (!IsAnimating || _isUnloaded)
            {
                _timer.Stop();
                return;
            }

            // A null or empty collection leaves the current Source unchanged and keeps the timer
            // running, so frames added to the collection later are picked up on a later tick.
            if (Frames is not { Count: > 0 }) return;
            
            // The index resets once it reaches Count. With 3 frames the order is
            // 0,1,2,0, so each frame is held for one interval.
            if (_currentIndex >= Frames.Count)
                _currentIndex = 0;
            var frameIndex = Math.Min(_currentIndex, Frames.Count - 1);
            Source = Frames[frameIndex];
            _currentIndex++;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == IntervalProperty)
            {
                _timer.Interval = Interval;
            }
            else if (e.Property == LabelProperty)
            {
                // A new Label replaces Source at once even while animating, and the next tick
                // overwrites it with a frame.
                Source = Label;
            }
            else if (e.Property == FramesProperty)
            {
                // A new collection resets playback to frame 0, and the timer resumes only if
                // IsAnimating is already true.
                _timer.Stop();
                _currentIndex = 0;
                if (IsAnimating)
                    _timer.Start();
            }
            else if (e.Property == IsAnimatingProperty)
            {
                if (IsAnimating)
                {
                    _timer.Start();
                    // Resetting the index after Start still shows frame 0 first, because a
                    // DispatcherTimer's first tick comes only after one full Interval.
                    _currentIndex = 0;
                }
                else
                {
                    _timer.Stop();
                    // If Label was never set, this clears the image.
                    Source = Label;
                }
            }
        }
    }
}
