/*
 * Turns drags of a thumb on a canvas into pan-tilt requests. The thumb's position is kept as
 * fractions of the canvas size, with 0.5,0.5 at the center, so a resize only re-places it in
 * pixels. Each drag step moves that point, keeps it inside a circle around the center and executes
 * PanTiltCommand with the offset. Releasing the thumb snaps it back to the center and executes
 * StopCommand. IsPanTiltInProcess is true only between the start and the end of a drag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace TelreRex.UICommon.Controls
{
    /// <summary>
    /// Interaction logic for PanTiltControl.xaml
    /// </summary>
    public partial class PanTiltControl
    {
        /// <summary>
        /// Bindable flags set by the host; the drag handlers below do not consult them.
        /// </summary>
        public static readonly DependencyProperty IsVerticalPanSupportedProperty = DependencyProperty.Register(
            nameof(IsVerticalPanSupported),
            typeof(bool),
            typeof(PanTiltControl),
            new PropertyMetadata(false));

        public static readonly DependencyProperty IsHorizontalPanSupportedProperty = DependencyProperty.Register(
            nameof(IsHorizontalPanSupported),
            typeof(bool),
            typeof(PanTiltControl),
            new PropertyMetadata(false));

        /// <summary>
        /// Receives a DragDeltaEventArgs on every drag step, whose two changes carry the thumb's
        /// offset from center scaled to roughly -1..1.
        /// </summary>
        public static readonly DependencyProperty PanTiltCommandProperty = DependencyProperty.Register(
            nameof(PanTiltCommand),
            typeof(ICommand),
            typeof(PanTiltControl),
            new PropertyMetadata(null));

        /// <summary>
        /// Direction commands exposed for binding; the drag path below executes only PanTiltCommand
        /// and StopCommand.
        /// </summary>
        public static readonly DependencyProperty UpStartCommandProperty = DependencyProperty.Register(
            nameof(UpStartCommand),
            typeof(ICommand),
            typeof(PanTiltControl),
            new PropertyMetadata(null));

        public static readonly DependencyProperty DownStartCommandProperty = DependencyProperty.Register(
            nameof(DownStartCommand),
            typeof(ICommand),
            typeof(PanTiltControl),
            new PropertyMetadata(null));

        public static readonly DependencyProperty LeftStartCommandProperty = DependencyProperty.Register(
            nameof(LeftStartCommand),
            typeof(ICommand),
            typeof(PanTiltControl),
            new PropertyMetadata(null));

        public static readonly DependencyProperty RightStartCommandProperty = DependencyProperty.Register(
            nameof(RightStartCommand),
            typeof(ICommand),
            typeof(PanTiltControl),
            new PropertyMetadata(null));

        /// <summary>
        /// Executed with a null parameter each time a drag ends, after the thumb has been
        /// recentred.
        /// </summary>
        public static readonly DependencyProperty StopCommandProperty = DependencyProperty.Register(
            nameof(StopCommand),
            typeof(ICommand),
            typeof(PanTiltControl),
            new PropertyMetadata(null));

        public static readonly DependencyProperty TopLeftStartCommandProperty = DependencyProperty.Register(
            nameof(TopLeftStartCommand),
            typeof(ICommand),
            typeof(PanTiltControl),
            new PropertyMetadata(null));

        public static readonly DependencyProperty TopRightStartCommandProperty = DependencyProperty.Register(
            nameof(TopRightStartCommand),
            typeof(ICommand),
            typeof(PanTiltControl),
            new PropertyMetadata(null));

        public static readonly DependencyProperty DownLeftStartCommandProperty = DependencyProperty.Register(
            nameof(DownLeftStartCommand),
            typeof(ICommand),
            typeof(PanTiltControl),
            new PropertyMetadata(null));

        public static readonly DependencyProperty DownRightStartCommandProperty = DependencyProperty.Register(
            nameof(DownRightStartCommand),
            typeof(ICommand),
            typeof(PanTiltControl),
            new PropertyMetadata(null));

        /// <summary>
        /// Has a private setter, so bindings can observe a drag but cannot start or end one.
        /// </summary>
        public static readonly DependencyProperty IsPanTiltInProcessProperty = DependencyProperty.Register(
            nameof(IsPanTiltInProcess),
            typeof(bool),
            typeof(PanTiltControl),
            new PropertyMetadata(false));

        public bool IsVerticalPanSupported
        {
            get => (bool)GetValue(IsVerticalPanSupportedProperty);
            set => SetValue(IsVerticalPanSupportedProperty, value);
        }

        public bool IsHorizontalPanSupported
        {
            get => (bool)GetValue(IsHorizontalPanSupportedProperty);
            set => SetValue(IsHorizontalPanSupportedProperty, value);
        }

        public ICommand PanTiltCommand
        {
            get => (ICommand)GetValue(PanTiltCommandProperty);
            set => SetValue(PanTiltCommandProperty, value);
        }

        public ICommand UpStartCommand
        {
            get => (ICommand)GetValue(UpStartCommandProperty);
            set => SetValue(UpStartCommandProperty, value);
        }

        public ICommand DownStartCommand
        {
            get => (ICommand)GetValue(DownStartCommandProperty);
            set => SetValue(DownStartCommandProperty, value);
        }

        public ICommand LeftStartCommand
        {
            get => (ICommand)GetValue(LeftStartCommandProperty);
            set => SetValue(LeftStartCommandProperty, value);
        }

        public ICommand RightStartCommand
        {
            get => (ICommand)GetValue(RightStartCommandProperty);
            set => SetValue(RightStartCommandProperty, value);
        }

        public ICommand StopCommand
        {
            get => (ICommand)GetValue(StopCommandProperty);
            set => SetValue(StopCommandProperty, value);
        }

        public ICommand TopLeftStartCommand
        {
            get => (ICommand)GetValue(TopLeftStartCommandProperty);
            set => SetValue(TopLeftStartCommandProperty, value);
        }

        public ICommand TopRightStartCommand
        {
            get => (ICommand)GetValue(TopRightStartCommandProperty);
            set => SetValue(TopRightStartCommandProperty, value);
        }

        public ICommand DownLeftStartCommand
        {
            get => (ICommand)GetValue(DownLeftStartCommandProperty);
            set => SetValue(DownLeftStartCommandProperty, value);
        }

        public ICommand DownRightStartCommand
        {
            get => (ICommand)GetValue(DownRightStartCommandProperty);
            set => SetValue(DownRightStartCommandProperty, value);
        }

        public bool IsPanTiltInProcess
        {
            get => (bool)GetValue(IsPanTiltInProcessProperty);
            private set => SetValue(IsPanTiltInProcessProperty, value);
        }

        public PanTiltControl()
        {
            // Starts at the center in fractions; no pixel placement is done here because the
            // canvas and thumb only exist after InitializeComponent.
            _thumbX = CenterX;
            _thumbY = CenterY;

            // Subscribed before InitializeComponent so the first layout pass sizes and places the
            // thumb.
            SizeChanged += OnSizeChanged;

            InitializeComponent();
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The thumb is an eighth of the canvas on each axis, capped at 16 pixels; e.g. a 100
            // px wide canvas gives 12.5 and a 400 px one gives 16.
            Thumb.Width = Math.Min(Canvas.ActualWidth / 8, 16);
            Thumb.Height = Math.Min(Canvas.ActualHeight / 8, 16);
            
            // Reapplies the stored fractions, so the thumb keeps its relative spot and the clamp
            // uses the new thumb size.
            SetThumbPosition(_thumbX, _thumbY);
        }

        private void Thumb_OnDragStarted(object sender, DragStartedEventArgs e)
        {
            IsPanTiltInProcess = true;
        }
        
        private void Thumb_OnDragCompleted(object sender, DragCompletedEventArgs e)
        {
            IsPanTiltInProcess = false;
            // Recentring here does not call InvokePanTilt, so no zero-offset pan request is sent;
            // StopCommand alone ends the motion.
            SetThumbPosition(CenterX, CenterY);
            StopCommand?.Execute(null);
        }

        private void Thumb_OnDragDelta(object sender, DragDeltaEventArgs args)
        {
            // Pixel change is divided by canvas size to stay in fractions; e.g. a 40 px move on a
            // 200 px wide canvas adds 0.2.
            SetThumbPosition(
                _thumbX + args.HorizontalChange / Canvas.ActualWidth,
                _thumbY + args.VerticalChange / Canvas.ActualHeight);

            // Sent after clamping, so the command only sees the limited position.
            InvokePanTilt();
        }

        private void SetThumbPosition(double x, double y)
        {
            // Works relative to the center so the clamp becomes a circle test on the offset.
            x -= CenterX;
            y -= CenterY;
            
            double distanceFromCenter = Math.Sqrt(x * x + y * y);

            // The radius keeps the whole thumb inside the canvas by taking half the larger thumb
            // fraction off 0.5. For a 160x160 canvas with a 16 px thumb this is 0.5 - 0.1/2 =
            // 0.45. CenterX serves as the radius for both axes, so on a non-square canvas the
            // limit is an ellipse in pixels.
            double maxLength = CenterX - Math.Max(Thumb.Width / Canvas.ActualWidth,
                Thumb.Height / Canvas.ActualHeight) / 2;

            if (distanceFromCenter > maxLength)
            {
                // Dividing both axes by the same ratio keeps the direction and puts the point on
                // the circle; e.g. offset (0.5, 0) with radius 0.45 becomes (0.45, 0).
                x /= distanceFromCenter / maxLength;
                y /= distanceFromCenter / maxLength;
            }

            _thumbX = x + CenterX;
            _thumbY = y + CenterY;

            // Fractions become pixels, shifted by half the thumb size so that the thumb's center,
            // not its corner, sits on the point.
            Canvas.SetLeft(Thumb, Canvas.ActualWidth * _thumbX - Thumb.Width / 2);
            Canvas.SetTop(Thumb, Canvas.ActualHeight * _thumbY - Thumb.Height / 2);
        }

        private void InvokePanTilt()
        {
            // Offsets are doubled so full reach maps near ±1; in the 160 px example the clamped
            // 0.45 becomes 0.9. Positive values mean right and down, following canvas coordinates.
            PanTiltCommand?.Execute(new DragDeltaEventArgs((_thumbX - CenterX) * 2, (_thumbY - CenterY) * 2));
        }

        /// <summary>
        /// Current thumb center as fractions of canvas width and height, shared by the resize, drag
        /// and placement code.
        /// </summary>
        private double _thumbX;
        private double _thumbY;
        private const double CenterX = 0.5;
        private const double CenterY = 0.5;
    }
}
