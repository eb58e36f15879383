/*
 * Draws a scrollable, zoomable time axis: the visible span lives in ViewRange, and every
 * pixel-to-time conversion maps ActualWidth linearly onto that span. Changing ViewRange rebuilds
 * Ticks and repositions the Thumb, and changing Position moves the Thumb and scrolls the view to
 * keep it in sight. The mouse wheel zooms around the pointer, right-drag and touch pan, a left
 * click asks RewindCommand to seek, and Alt+click hands the record interval under the pointer to
 * ShowBackupCommand. Hover and touch also look up that interval in the sorted Records and publish
 * its description and a screen position for a popup.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Catel.MVVM;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.UICommon;
using TelreRex.UICommon.Collections;

namespace TelreRex.Client.Controls
{
    [DefaultProperty("Value")]
    public partial class TimelineView
    {
        /// <summary>
        /// Nullable; null hides the Thumb and turns off centering and auto-scroll.
        /// </summary>
        public static readonly DependencyProperty PositionProperty =
            DependencyProperty.Register("Position", typeof (DateTime?), typeof (TimelineView));

        public static readonly DependencyProperty CurrentMouseXProperty =
            DependencyProperty.Register("CurrentMouseX", typeof(double), typeof(TimelineView));

        public static readonly DependencyProperty CurrentMouseYProperty =
            DependencyProperty.Register("CurrentMouseY", typeof(double), typeof(TimelineView));

        public static readonly DependencyProperty EventsFilterProperty =
            DependencyProperty.Register("EventsFilter", typeof (RecordingContent), typeof (TimelineView));

        public static readonly DependencyProperty TicksProperty =
            DependencyProperty.Register("Ticks", typeof (TicksCollection), typeof (TimelineView));

        public static readonly DependencyProperty TextPenProperty =
            DependencyProperty.Register("TextPen", typeof (Pen), typeof (TimelineView));

        /// <summary>
        /// The default BrushSelector instance sits in the metadata, so every TimelineView shares it
        /// until one is set.
        /// </summary>
        public static readonly DependencyProperty BrushSelectorProperty =
            DependencyProperty.Register("BrushSelector", typeof(Timeline.IBrushSelector), typeof(TimelineView),
                new FrameworkPropertyMetadata(new BrushSelector()));

        /// <summary>
        /// Defaults to a zero-length range at DateTime.MinValue; with it PointFromValue divides by
        /// zero, which UpdateThumb guards against, and RecreateTicks builds nothing because the
        /// span is under 30 seconds.
        /// </summary>
        public static readonly DependencyProperty ViewRangeProperty =
            DependencyProperty.Register("ViewRange", typeof(ValueTuple<DateTime, DateTime>), typeof(TimelineView), new(new ValueTuple<DateTime, DateTime>(DateTime.MinValue, DateTime.MinValue)));
        
        public static readonly DependencyProperty RecordsProperty =
            DependencyProperty.Register("Records", typeof(ISortedReadOnlyObservableCollection<RecordInterval>), typeof(TimelineView));
        
        public static readonly DependencyProperty RecordIntervalDescriptionBuilderProperty =
            DependencyProperty.Register("RecordIntervalDescriptionBuilder", typeof(IRecordIntervalDescriptionBuilder), typeof(TimelineView));
        
        public static readonly DependencyProperty CurrentIntervalInfoProperty =
            DependencyProperty.Register("CurrentIntervalInfo", typeof(string), typeof(TimelineView));
        
        public static readonly DependencyProperty CurrentMouseOverValueProperty =
            DependencyProperty.Register("CurrentMouseOverValue", typeof(DateTime), typeof(TimelineView));

        public static readonly DependencyProperty RewindCommandProperty =
            DependencyProperty.Register("RewindCommand", typeof(Command<DateTime>), typeof(TimelineView),
                new PropertyMetadata(null));
        
        public static readonly DependencyProperty ShowBackupCommandProperty =
            DependencyProperty.Register("ShowBackupCommand", typeof(Command<ShowBackupArgs>), typeof(TimelineView),
                new PropertyMetadata(null));

        /// <summary>
        /// Bounds for wheel zoom: zooming in stops below one minute, and zooming out past just
        /// under a day snaps to a full day.
        /// </summary>
        private static readonly TimeSpan MinZoom = TimeSpan.FromMinutes(1);
        private static readonly TimeSpan MaxZoom = TimeSpan.FromHours(23) + TimeSpan.FromMinutes(59) + TimeSpan.FromSeconds(59);

        /// <summary>
        /// DPI scale captured in OnInitialized, used to turn the screen pixels from PointToScreen
        /// back into device-independent units.
        /// </summary>
        private double _scaleX = 1.0;
        private double _scaleY = 1.0;

        public TimelineView()
        {
            InitializeComponent();
            ShowCursorCommand = new Command(CenterPoint);
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            var dpi = VisualTreeHelper.GetDpi(this);
            _scaleX = dpi.DpiScaleX;
            _scaleY = dpi.DpiScaleY;
        }

        private void CenterPoint()
        {
            if (Position == null) return;
            // Duration() keeps the half width positive even for a reversed range; a view of
            // 10:00–12:00 with Position 15:00 becomes 14:00–16:00.
            var halfRange = ViewRange.Item2.Subtract(ViewRange.Item1).Duration() / 2;
            var range = (begin: Position.Value - halfRange, end: Position.Value + halfRange);
            ViewRange = range;
        }

        protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseUp(e);
            // Ends any capture taken by a right-button drag in OnPreviewMouseMove; the
            // right-button release is marked handled so it routes no further.
            ReleaseMouseCapture();
            if (e.ChangedButton == MouseButton.Right)
            {
                e.Handled = true;
            }
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            // Clicks on the Thumb are left to it; anywhere else the event is consumed and the time
            // under the pointer is acted on.
            if (Thumb != null && !Thumb.IsMouseOver)
            {
                var mousePoint = e.GetPosition(this);
                var valueFromPoint = ValueFromPoint(mousePoint);
                e.Handled = true;
                // Alt+click looks up the record interval containing the clicked time and asks for
                // its backup; a plain click seeks.
                if (Keyboard.Modifiers.HasFlag(ModifierKeys.Alt))
                {
                    var interval = IntervalFromTime(valueFromPoint);
                    if (interval != null)
                    {
                        OnShowBackup(interval.Value);
                    }
                }
                else
                {
                    OnRewind(valueFromPoint);
                }
            }
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            // Dropping capture when the pointer leaves ends a right-drag pan.
            ReleaseMouseCapture();
        }

        private void OnRewind(DateTime time)
        {
            // Seeking happens only if a command is bound and it accepts this time.
            if (RewindCommand != null && RewindCommand.CanExecute(time))
            {
                RewindCommand.Execute(time);
            }
        }

        private void OnShowBackup(RecordInterval interval)
        {
            // Nothing happens unless a command is bound and the interval carries both a backup
            // channel and its range on the backup server.
            if (ShowBackupCommand != null && interval.BackupChannel != null)
            {
                if (interval.RangeOnBackupServer != null)
                {
                    ShowBackupCommand.Execute(new ShowBackupArgs(interval.BackupChannel, interval.RangeOnBackupServer.Value));
                }
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Setting ViewRange from the handlers below re-enters this method, so a scroll made by
            // EnsurePointerIsVisible also rebuilds the ticks and moves the Thumb.
            if (e.Property == ViewRangeProperty)
            {
                RecreateTicks();
                UpdateThumb();
            }
            else if (e.Property == PositionProperty)
            {
                UpdateThumb();
                EnsurePointerIsVisible();
            }
            else if (e.Property == ActualWidthProperty)
            {
                UpdateThumb();
            }
        }

        private void EnsurePointerIsVisible()
        {
            var position = Position;
            // Acts only when Position lies outside the view, then recenters on Position keeping
            // the width: a 2-hour view with Position 15:00 becomes 14:00–16:00.
            if (position != null && (position > ViewRange.Item2 || position < ViewRange.Item1))
            {
                var range = ViewRange.Item2.Subtract(ViewRange.Item1);
                // A zero or reversed range is left as it is.
                if (range > TimeSpan.Zero)
                {
                    var halfRange = TimeSpan.FromTicks(range.Ticks/2);
                    // If TrySubtract fails and the returned begin is not DateTime.MinValue, the
                    // view starts at Position instead.
                    if (position.Value.TrySubtract(halfRange, out var begin) || begin.IsDateTimeMinValue())
                    {
                        // Likewise, if TryAdd fails and end is not DateTime.MaxValue, the view
                        // ends at Position.
                        if (position.Value.TryAdd(halfRange, out var end) || end.IsDateTimeMaxValue())
                        {
                            ViewRange = (begin, end);
                        }
                        else
                        {
                            ViewRange = (position.Value.Subtract(range), position.Value);
                        }
                    }
                    else
                    {
                        ViewRange = (position.Value, position.Value.Add(range));
                    }
                }
            }
        }

        private void RecreateTicks()
        {
            var distance = ViewRange.Item2.Subtract(ViewRange.Item1).Duration();
            // Below 30 seconds the previous Ticks are kept; with the default zero-length range
            // Ticks stays null and nothing is drawn.
            if (distance < TimeSpan.FromSeconds(30))
            {
                return;
            }
            Ticks = new TicksCollection(ViewRange);
            // OnRender draws the ticks, so it has to run again.
            InvalidateVisual();
        }

        private DateTime ValueFromPoint(Point pt)
        {
            // Linear map from x to time: with ActualWidth 1000, x 250 and a view of 10:00–14:00,
            // the fraction 0.25 gives 11:00.
            var fraction = pt.X/ActualWidth;
            var delta = ViewRange.Item2.Subtract(ViewRange.Item1);
            return ViewRange.Item1.AddMilliseconds(fraction*delta.TotalMilliseconds);
        }

        private double PointFromValue(DateTime dt)
        {
            // Inverse of ValueFromPoint; times outside the view give x below 0 or above
            // ActualWidth, and a zero-length view gives NaN or infinity.
            var delta = (ViewRange.Item2.Subtract(ViewRange.Item1)).TotalMilliseconds;
            var sample = (dt - ViewRange.Item1).TotalMilliseconds;
            var fraction = sample/delta;
            return ActualWidth*fraction;
        }

        private RecordInterval? IntervalFromTime(DateTime time)
        {
            // Records must be set; its SyncRoot is held during the search, so writers taking the
            // same lock wait.
            lock (Records.SyncRoot)
            {
                // The comparer returns -1 for intervals ending before the time, 1 for those
                // starting after it and 0 for one containing it, so the search relies on Records
                // being sorted by time; no match yields null.
                return Records.TryBinarySearch(interval =>
                {
                    if (interval.End < time) return -1;
                    if (interval.Begin > time) return 1;
                    return 0;
                }, out var r) ? r : null;
            }
        }

        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            base.OnPreviewMouseWheel(e);
            e.Handled = true;
            var mousePoint = e.GetPosition(this);
            var mouseDateTime = ValueFromPoint(mousePoint);
            var viewMax = ViewRange.Item2;
            var viewMin = ViewRange.Item1;
            // Distances from the pointer's time to each edge are scaled by 0.9 to zoom in or 1.1
            // to zoom out, keeping that time under the pointer: 10:00–12:00 with the pointer at
            // 11:00 zooms in to 10:06–11:54.
            var min = mouseDateTime - viewMin;
            var max = viewMax - mouseDateTime;
            var zoom = e.Delta > 0;
            var factor = zoom ? 9 : 11;
            var newMin = TimeSpan.FromTicks(factor*(min.Ticks/10));
            var newMax = TimeSpan.FromTicks(factor*(max.Ticks/10));
            var range = newMin + newMax;
            // Zooming in below one minute does nothing.
            if (zoom && range < MinZoom)
            {
                return;
            }
            // Zooming out past MaxZoom replaces the view with one day starting at its current
            // begin.
            if (!zoom && range > MaxZoom)
            {
                ViewRange = (ViewRange.Item1, ViewRange.Item1 + TimeSpan.FromDays(1));
                return;
            }
            ViewRange = (mouseDateTime - newMin, mouseDateTime + newMax);
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            // Any exception inside is discarded, leaving the remaining updates for this move
            // undone.
            try
            {
                // Holding the right button captures the mouse so a drag keeps working outside the
                // control; otherwise capture is dropped.
                if (e.RightButton == MouseButtonState.Pressed)
                {
                    CaptureMouse();
                }
                else
                {
                    ReleaseMouseCapture();
                }
                var mousePoint = e.GetPosition(this);
                if (e.RightButton == MouseButtonState.Pressed)
                {
                    // Panning: the time last stored under the pointer minus the time now under it
                    // shifts the whole view, so the same instant stays under the pointer.
                    var delta = CurrentMouseOverValue - ValueFromPoint(mousePoint);
                    ViewRange = (ViewRange.Item1 + delta, ViewRange.Item2 + delta);
                }
                // Recomputed after the pan against the new range, which gives the anchor for the
                // next move.
                CurrentMouseOverValue = ValueFromPoint(mousePoint);
                var interval = IntervalFromTime(CurrentMouseOverValue);
                CurrentIntervalInfo = interval is null || RecordIntervalDescriptionBuilder is null ? string.Empty : RecordIntervalDescriptionBuilder.Build(interval.Value);
                // One line per non-empty description line plus one; UpdateMousePosition lifts the
                // popup by that many lines.
                var numLines = CurrentIntervalInfo.Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries).Length + 1;
                UpdateMousePosition(mousePoint, numLines);
            }
            catch (Exception) 
            { }
        }

        protected override void OnTouchMove(TouchEventArgs e)
        {
            base.OnTouchMove(e);
            try
            {
                var mousePoint = e.GetTouchPoint(this).Position;
                // Touch always pans; the popup is placed first using the previous description,
                // counting empty lines too.
                var numLines = (CurrentIntervalInfo ?? string.Empty).Split(Environment.NewLine, StringSplitOptions.None).Length + 1;
                UpdateMousePosition(mousePoint, numLines);
                var delta = CurrentMouseOverValue - ValueFromPoint(mousePoint);
                ViewRange = (ViewRange.Item1 + delta, ViewRange.Item2 + delta);
                CurrentMouseOverValue = ValueFromPoint(mousePoint);
                var interval = IntervalFromTime(CurrentMouseOverValue);
                CurrentIntervalInfo = interval is null || RecordIntervalDescriptionBuilder is null ? string.Empty : RecordIntervalDescriptionBuilder.Build(interval.Value);
            }
            catch (Exception)
            { }
        }

        private void UpdateMousePosition(Point point, int numLines)
        {
            var lineHeight = 20;
            // Each line is 20 units, so three lines raise the popup 60 above the pointer.
            var y = -lineHeight * numLines;

            // PointToScreen yields physical pixels; dividing by the DPI scale converts back to
            // device-independent units.
            var pointToScreen = PointToScreen(point);
            CurrentMouseX = pointToScreen.X / _scaleX + 2;  // NOTE: the +2 added to make visible
            CurrentMouseY = pointToScreen.Y / _scaleY + y;
        }

        private void UpdateThumb()
        {
            if (Position == null)
            {
                Thumb.Visibility = Visibility.Hidden;
            }
            else
            {
                var result = PointFromValue(Position.Value);
                // A zero-length view makes this NaN or infinite; the Thumb then keeps its previous
                // place and visibility.
                if (double.IsNaN(result) || double.IsInfinity(result))
                {
                    return;
                }
                // The Thumb is collapsed when x is left of the Thumb's own width or past the right
                // edge; its left margin is set to x either way.
                var condition = result < Thumb.ActualWidth || result > ActualWidth;
                Thumb.Visibility = condition ? Visibility.Collapsed : Visibility.Visible;
                Thumb.Margin = new Thickness(result, 0.0, 0.0, 0.0);
            }
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            var ticks = Ticks;
            if (ticks == null)
            {
                return;
            }
            var pen = TextPen;
            var height = ActualHeight;
            // One vertical line per tick across the full height, drawn with TextPen.
            foreach (var dt in ticks)
            {
                var x = PointFromValue(dt);
                dc.DrawLine(pen, new Point(x, 0.0), new Point(x, height));
            }
        }

        public (DateTime, DateTime) ViewRange
        {
            get => ((DateTime,DateTime)) GetValue(ViewRangeProperty);
            set => SetValue(ViewRangeProperty, value);
        }

        /// <summary>
        /// Must be sorted by time for the binary search in IntervalFromTime.
        /// </summary>
        public ISortedReadOnlyObservableCollection<RecordInterval> Records
        {
            get => (ISortedReadOnlyObservableCollection<RecordInterval>) GetValue(RecordsProperty);
            set => SetValue(RecordsProperty, value);
        }
        
        public IRecordIntervalDescriptionBuilder RecordIntervalDescriptionBuilder
        {
            get => (IRecordIntervalDescriptionBuilder) GetValue(RecordIntervalDescriptionBuilderProperty);
            set => SetValue(RecordIntervalDescriptionBuilderProperty, value);
        }
        
        public DateTime? Position
        {
            get => (DateTime?) GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        public RecordingContent EventsFilter
        {
            get => (RecordingContent) GetValue(EventsFilterProperty);
            set => SetValue(EventsFilterProperty, value);
        }

        /// <summary>
        /// Set only by RecreateTicks.
        /// </summary>
        public TicksCollection Ticks
        {
            get => (TicksCollection) GetValue(TicksProperty);
            private set => SetValue(TicksProperty, value);
        }

        /// <summary>
        /// Description of the interval under the pointer; empty when there is none or no builder is
        /// set.
        /// </summary>
        public string CurrentIntervalInfo
        {
            get => (string) GetValue(CurrentIntervalInfoProperty);
            private set => SetValue(CurrentIntervalInfoProperty, value);
        }

        /// <summary>
        /// Time under the pointer; also the anchor for right-drag and touch panning.
        /// </summary>
        public DateTime CurrentMouseOverValue
        {
            get => (DateTime) GetValue(CurrentMouseOverValueProperty);
            private set => SetValue(CurrentMouseOverValueProperty, value);
        }

        /// <summary>
        /// Popup screen position in device-independent units, set by UpdateMousePosition.
        /// </summary>
        public double CurrentMouseX
        {
            get => (double) GetValue(CurrentMouseXProperty);
            private set => SetValue(CurrentMouseXProperty, value);
        }

        public double CurrentMouseY
        {
            get => (double) GetValue(CurrentMouseYProperty);
            private set => SetValue(CurrentMouseYProperty, value);
        }

        public Pen TextPen
        {
            get => (Pen) GetValue(TextPenProperty);
            set => SetValue(TextPenProperty, value);
        }

        public Timeline.IBrushSelector BrushSelector
        {
            get => (Timeline.IBrushSelector) GetValue(BrushSelectorProperty);
            private set => SetValue(BrushSelectorProperty, value);
        }

        public Command<DateTime> RewindCommand
        {
            get => (Command<DateTime>) GetValue(RewindCommandProperty);
            set => SetValue(RewindCommandProperty, value);
        }

        public Command<ShowBackupArgs> ShowBackupCommand
        {
            get => (Command<ShowBackupArgs>)GetValue(ShowBackupCommandProperty);
            set => SetValue(ShowBackupCommandProperty, value);
        }

        private void Thumb_OnLoaded(object sender, RoutedEventArgs e)
        {
            // First placement of the Thumb and first ticks once the Thumb has loaded.
            UpdateThumb();
            RecreateTicks();
        }

        /// <summary>
        /// Recenters the view on Position through CenterPoint.
        /// </summary>
        public Command ShowCursorCommand { get; }
    }
}
