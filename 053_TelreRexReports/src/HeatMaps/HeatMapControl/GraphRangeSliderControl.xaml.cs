/*
 * Range slider over an intensity graph of heat-map report intervals, whose selection is a pair of
 * inclusive indexes, LowerValue and UpperValue, into AllIntervals. Assigning AllIntervals resets
 * the selection to the whole list, sets Maximum and scales the averages into GraphValues.
 * Rendering then sizes the graph and derives the pixel width of one interval, which the drag,
 * click and wheel handlers use to turn pixels into index steps. Most moves go through
 * MoveLowerThumb, MoveUpperThumb or MoveRange, which keep the indexes within 0..Maximum and
 * publish a new SliderRange. Each index or range change calls ReDrawControls, which resizes the
 * middle thumb and the repeat buttons beside it and refreshes the date label. Handlers are
 * attached on Loaded and detached on Unloaded, and a 500 ms timer repeats paging while a repeat
 * button is held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using TelreRex.Client.Controls;
using TelreRex.Reports.HeatMaps.Controls;
using TelreRex.Reports.HeatMaps.ViewModels;

namespace TelreRex.Reports.HeatMaps.HeatMapControl;

public partial class GraphRangeSliderControl
{
    #region Dependency properties

    /// <summary>
    /// Changing either index or CurrentSliderRange calls ReDrawControls through
    /// OnSliderValueChangedCallback, so each move resizes the slider parts at once.
    /// </summary>
    public static readonly DependencyProperty UpperValueProperty = DependencyProperty.Register(
        nameof(UpperValue), typeof(int),
        typeof(GraphRangeSliderControl),
        new FrameworkPropertyMetadata(0, OnSliderValueChangedCallback));

    public static readonly DependencyProperty LowerValueProperty = DependencyProperty.Register(
        nameof(LowerValue), typeof(int),
        typeof(GraphRangeSliderControl),
        new FrameworkPropertyMetadata(0, OnSliderValueChangedCallback));

    /// <summary>
    /// GraphValues and AllIntervals only mark the control for re-rendering; OnRender then
    /// recomputes the interval width from the current Maximum.
    /// </summary>
    public static readonly DependencyProperty GraphValuesProperty = DependencyProperty.Register(
        nameof(GraphValues), typeof(float[]),
        typeof(GraphRangeSliderControl),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty AllIntervalsProperty = DependencyProperty.Register(
        nameof(AllIntervals), typeof(IReadOnlyList<HeatMapReportIntervalViewModel>),
        typeof(GraphRangeSliderControl),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// The cursor position, tooltip text and selected label are written only by this class through
    /// private setters, and can be read or bound from outside.
    /// </summary>
    public static readonly DependencyProperty CurrentMouseXProperty = DependencyProperty.Register(
        nameof(CurrentMouseX), typeof(double),
        typeof(GraphRangeSliderControl),
        new PropertyMetadata(0.0));

    public static readonly DependencyProperty CurrentMouseYProperty = DependencyProperty.Register(
        nameof(CurrentMouseY), typeof(double),
        typeof(GraphRangeSliderControl),
        new PropertyMetadata(0.0));

    public static readonly DependencyProperty CurrentToolTipTextProperty = DependencyProperty.Register(
        nameof(CurrentToolTipText), typeof(string),
        typeof(GraphRangeSliderControl),
        new PropertyMetadata(null));

    public static readonly DependencyProperty SelectedIntervalLabelProperty = DependencyProperty.Register(
        nameof(SelectedIntervalLabel), typeof(string),
        typeof(GraphRangeSliderControl),
        new PropertyMetadata(null));

    /// <summary>
    /// SliderRange has no equality override, so each new instance counts as a change and triggers a
    /// redraw even when its bounds are unchanged.
    /// </summary>
    public static readonly DependencyProperty CurrentSliderRangeProperty = DependencyProperty.Register(
        nameof(CurrentSliderRange), typeof(SliderRange),
        typeof(GraphRangeSliderControl),
        new FrameworkPropertyMetadata(null, OnSliderValueChangedCallback));

    #endregion

    #region Internal properties

    public SliderRange CurrentSliderRange
    {
        get => (SliderRange)GetValue(CurrentSliderRangeProperty);
        set => SetValue(CurrentSliderRangeProperty, value);
    }

    public string SelectedIntervalLabel
    {
        get => (string)GetValue(SelectedIntervalLabelProperty);
        private set => SetValue(SelectedIntervalLabelProperty, value);
    }

    public string CurrentToolTipText
    {
        get => (string)GetValue(CurrentToolTipTextProperty);
        private set => SetValue(CurrentToolTipTextProperty, value);
    }

    public double CurrentMouseY
    {
        get => (double)GetValue(CurrentMouseYProperty);
        private set => SetValue(CurrentMouseYProperty, value);
    }

    public double CurrentMouseX
    {
        get => (double)GetValue(CurrentMouseXProperty);
        private set => SetValue(CurrentMouseXProperty, value);
    }

    #endregion

    #region Data properties

    public int UpperValue
    {
        get => (int)GetValue(UpperValueProperty);
        set => SetValue(UpperValueProperty, value);
    }

    public int LowerValue
    {
        get => (int)GetValue(LowerValueProperty);
        set => SetValue(LowerValueProperty, value);
    }

    public float[] GraphValues
    {
        get => (float[])GetValue(GraphValuesProperty);
        private set => SetValue(GraphValuesProperty, value);
    }

    public IReadOnlyList<HeatMapReportIntervalViewModel> AllIntervals
    {
        get => (IReadOnlyList<HeatMapReportIntervalViewModel>)GetValue(AllIntervalsProperty);
        set => SetValue(AllIntervalsProperty, value);
    }

    /// <summary>
    /// Highest valid index, AllIntervals.Count - 1; it stays 0 until intervals are assigned, and an
    /// empty list makes it -1.
    /// </summary>
    private int Maximum { get; set; }

    #endregion

    #region Other properties

    private readonly FrameworkElement _container;
    private readonly Grid _sliderPartsContainer;
    private readonly RepeatButton _leftRepeatButton;
    private readonly Thumb _rightThumb;
    private readonly Thumb _leftThumb;
    private readonly Thumb _middleThumb;
    private readonly RepeatButton _rightRepeatButton;
    /// <summary>
    /// Pixel width of one interval on the graph, set in OnRender; it stays 0 until the first render
    /// with graph data.
    /// </summary>
    private double _intervalWidth;
    private readonly int _repeatButtonTimerInterval = 500;
    /// <summary>
    /// Ticks every 500 ms while a repeat button is held, paging the selection again on each tick.
    /// </summary>
    private readonly DispatcherTimer _repeatButtonTimer;
    #endregion

    public GraphRangeSliderControl()
    {
        InitializeComponent();
        _container = Container;
        _sliderPartsContainer = SliderPartsContainer;
        _leftRepeatButton = LeftRepeatButton;
        _rightThumb = RightThumb;
        _leftThumb = LeftThumb;
        _middleThumb = MiddleThumb;
        _rightRepeatButton = RightRepeatButton;

        // Maximum is still 0 here, so the initial range is the single index 0.
        LowerValue = 0;
        UpperValue = Maximum;

        Loaded += OnLoadedHandler;
        Unloaded += OnUnloadedHandler;

        _repeatButtonTimer = new DispatcherTimer
        {
            Interval = TimeSpan.FromMilliseconds(_repeatButtonTimerInterval)
        };
    }

    private static void OnSliderValueChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((GraphRangeSliderControl)d).ReDrawControls();
    }

    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
        // Only a non-null list resets the state; Maximum is set before UpperValue because the
        // redraw triggered by UpperValue uses it to size the right repeat button.
        if (e.Property.Name == nameof(AllIntervals) && AllIntervals != null)
        {
            LowerValue = 0;
            Maximum = AllIntervals.Count - 1;
            UpperValue = Maximum;
            // Averages 2, 4 and 8 give graph values 0.25, 0.5 and 1; an empty list gives an empty
            // array.
            var tempArray = AllIntervals.Select(x => x.AverageMovement).ToArray();
            // Values are scaled so the busiest interval is 1; if every average is zero all
            // values stay zero.
            GraphValues = tempArray.Select(x => tempArray.Max() == 0 ? 0f : x / tempArray.Max()).ToArray();
        }

        base.OnPropertyChanged(e);
    }

    /// <summary>
    /// Handlers are attached here and removed in OnUnloadedHandler, so a control that is unloaded
    /// and loaded again holds one subscription per event.
    /// </summary>
    private void OnLoadedHandler(object sender, RoutedEventArgs e)
    {
        _rightThumb.DragDelta += RightThumbDragDelta;
        _leftThumb.DragDelta += LeftThumbDragDelta;
        _middleThumb.DragDelta += MiddleThumbDragDelta;
        _middleThumb.MouseWheel += MiddleThumbMouseWheelHandler;
        // Preview (tunneling) mouse-down on the parts container runs before the thumbs and repeat
        // buttons handle the press, so Ctrl-click selection and paging happen first.
        _sliderPartsContainer.PreviewMouseDown += ContainerPreviewMouseDown;
        _sliderPartsContainer.MouseLeave += ContainerMouseLeave;
        _sliderPartsContainer.PreviewMouseMove += ContainerMouseMove;
        _rightRepeatButton.PreviewMouseUp += ContainerPreviewMouseUp;
        _leftRepeatButton.PreviewMouseUp += ContainerPreviewMouseUp;
        _repeatButtonTimer.Tick += RepeatButtonMoveHandler;
    }

    private void OnUnloadedHandler(object sender, RoutedEventArgs e)
    {
        // Stopping the timer ensures no paging tick fires after unload.
        _repeatButtonTimer.Stop();
        _repeatButtonTimer.Tick -= RepeatButtonMoveHandler;
        _rightThumb.DragDelta -= RightThumbDragDelta;
        _leftThumb.DragDelta -= LeftThumbDragDelta;
        _middleThumb.DragDelta -= MiddleThumbDragDelta;
        _middleThumb.MouseWheel -= MiddleThumbMouseWheelHandler;
        _sliderPartsContainer.PreviewMouseDown -= ContainerPreviewMouseDown;
        _sliderPartsContainer.MouseLeave -= ContainerMouseLeave;
        _sliderPartsContainer.PreviewMouseMove -= ContainerMouseMove;
        _rightRepeatButton.PreviewMouseUp -= ContainerPreviewMouseUp;
        _leftRepeatButton.PreviewMouseUp -= ContainerPreviewMouseUp;
    }

    /// <summary>
    /// Leaving the slider area ends any paging in progress, because the mouse-up may then land
    /// outside the repeat buttons.
    /// </summary>
    private void ContainerMouseLeave(object sender, MouseEventArgs e)
    {
        _repeatButtonTimer.Stop();
    }

    /// <summary>
    /// Over an interval outside the selection the tooltip shows that interval's start time, inside
    /// the selection it shows the selected range label; in both cases it is placed 30 px above the
    /// cursor.
    /// </summary>
    private void ContainerMouseMove(object sender, MouseEventArgs e)
    {
        var cursorPosition = Mouse.GetPosition(_container);
        var alignedIndex = GetIndexBelowCursor(cursorPosition.X);
        if (alignedIndex < LowerValue || alignedIndex > UpperValue)
        {
            // GetIndexBelowCursor already clamps to 0..Maximum; any index outside that range falls
            // back to the first interval.
            alignedIndex = alignedIndex <= Maximum && alignedIndex >= 0 ? alignedIndex : 0;
            var startDate = AllIntervals.ElementAt(alignedIndex).GetStartDate();
            CurrentToolTipText = startDate.ToString(@"dd/MM/yy HH:mm");
            var verticalOffset = -30;
            cursorPosition = e.GetPosition(_container);
            CurrentMouseX = cursorPosition.X;
            cursorPosition = e.GetPosition(_container);
            CurrentMouseY = cursorPosition.Y + verticalOffset;
        }
        else
        {
            CurrentToolTipText = SelectedIntervalLabel;
            var verticalOffset = -30;
            cursorPosition = e.GetPosition(_container);
            CurrentMouseX = cursorPosition.X;
            cursorPosition = e.GetPosition(_container);
            CurrentMouseY = cursorPosition.Y + verticalOffset;
        }
    }

    /// <summary>
    /// Wheel up narrows the selection by one index on the side farther from the cursor, or on both
    /// sides when the cursor is equidistant; wheel down widens it by one on each side within
    /// 0..Maximum. Example: range 2..10 with the cursor over index 8 gives 2 &lt; 6, so the lower
    /// edge moves to 3.
    /// </summary>
    private void MiddleThumbMouseWheelHandler(object sender, MouseWheelEventArgs e)
    {
        var cursorPosition = Mouse.GetPosition(_container);
        var alignedIndex = GetIndexBelowCursor(cursorPosition.X);

        if (e.Delta > 0)
        {
            if (UpperValue - alignedIndex == alignedIndex - LowerValue)
            {
                MoveUpperThumb(-1);
                MoveLowerThumb(1);
            }
            else if (UpperValue - alignedIndex < alignedIndex - LowerValue)
            {
                MoveLowerThumb(1);
            }
            else if (UpperValue - alignedIndex > alignedIndex - LowerValue)
            {
                MoveUpperThumb(-1);
            }
        }
        else
        {
            MoveUpperThumb(1);
            MoveLowerThumb(-1);
        }
    }

    private void ContainerPreviewMouseUp(object sender, EventArgs e)
    {
        _repeatButtonTimer.Stop();
    }

    /// <summary>
    /// Ctrl plus left click selects the single interval under the cursor; any other press inside
    /// the left or right repeat-button strip pages the selection once and starts the repeat timer.
    /// </summary>
    private void ContainerPreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        if ((Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl)) && Mouse.LeftButton == MouseButtonState.Pressed)
        {
            var cursorPosition = Mouse.GetPosition(_container);
            var selectedIndex = GetIndexBelowCursor(cursorPosition.X);
            if (selectedIndex <= Maximum && selectedIndex >= 0)
            {
                UpperValue = selectedIndex;
                LowerValue = selectedIndex;
                CurrentSliderRange = new SliderRange(selectedIndex, selectedIndex);
            }
        }
        else
        {
            var mousePosition = Mouse.GetPosition(_sliderPartsContainer);
            if (mousePosition.X < _leftRepeatButton.ActualWidth)
            {
                LeftButtonMouseDown();
            }
            else if (mousePosition.X > _container.ActualWidth - _rightRepeatButton.ActualWidth + 2) //костыль числом 2
            {
                RightButtonMouseDown();
            }
        }
    }
    
    /// <summary>
    /// Pages left by the full selection width, so range 5..7 becomes 2..4; MoveRange pins the
    /// window at index 0 when it would run past the start.
    /// </summary>
    private void LeftButtonMouseDown()
    {
        if (Mouse.LeftButton == MouseButtonState.Pressed)
        {
            MoveRange(-(UpperValue - LowerValue + 1));
            _repeatButtonTimer.Start();
        }
    }

    /// <summary>
    /// Pages right by the full selection width, pinning the window at Maximum.
    /// </summary>
    private void RightButtonMouseDown()
    {
        if (Mouse.LeftButton == MouseButtonState.Pressed)
        {
            MoveRange(UpperValue - LowerValue + 1);
            _repeatButtonTimer.Start();
        }
    }

    /// <summary>
    /// Each tick pages again according to where the pointer is now: left of the left button's width
    /// pages left, and beyond the combined widths of the left button and the three thumbs pages
    /// right.
    /// </summary>
    private void RepeatButtonMoveHandler(object s, EventArgs e)
    {
        var pressPosition = Mouse.GetPosition(_sliderPartsContainer);
        if (pressPosition.X < _leftRepeatButton.ActualWidth)
        {
            MoveRange(-(UpperValue - LowerValue + 1));
        }
        else if (pressPosition.X >
                 _leftRepeatButton.ActualWidth + _leftThumb.ActualWidth + _rightThumb.ActualWidth +
                 _middleThumb.ActualWidth)
        {
            MoveRange(UpperValue - LowerValue + 1);
        }
    }

    /// <summary>
    /// Moves the upper edge while the cursor stays inside the container, and snaps it to Maximum
    /// once the cursor passes the right edge.
    /// </summary>
    private void RightThumbDragDelta(object sender, DragDeltaEventArgs e)
    {
        var change = e.HorizontalChange;
        var cursorPosition = Mouse.GetPosition(_container);
        if (cursorPosition.X > 0 && cursorPosition.X < _container.ActualWidth)
        {
            // The +1 offsets the floor in CalculateFullIntervals: with 10 px intervals a drag of 5
            // px raises the upper edge by one, -5 px leaves it, and -15 px lowers it by one.
            MoveUpperThumb(CalculateFullIntervals(change) + 1);
        }
        if (cursorPosition.X > _container.ActualWidth)
        {
            UpperValue = Maximum;
            CurrentSliderRange = new SliderRange(LowerValue, UpperValue);
        }
    }

    /// <summary>
    /// Mirrors the right thumb without the +1: with 10 px intervals a drag of -5 px lowers the
    /// lower edge by one and 5 px leaves it; past the left edge it snaps to 0.
    /// </summary>
    private void LeftThumbDragDelta(object sender, DragDeltaEventArgs e)
    {
        var change = e.HorizontalChange;
        var cursorPosition = Mouse.GetPosition(_container);
        if (cursorPosition.X > 0 && cursorPosition.X < _container.ActualWidth)
        {
            MoveLowerThumb(CalculateFullIntervals(change));
        }
        if (cursorPosition.X < 0)
        {
            LowerValue = 0;
            CurrentSliderRange = new SliderRange(LowerValue, UpperValue);
        }
    }

    /// <summary>
    /// Drags the whole window by whole intervals; MoveRange keeps its width and pins it at either
    /// end.
    /// </summary>
    private void MiddleThumbDragDelta(object sender, DragDeltaEventArgs e)
    {
        var change = e.HorizontalChange;
        var cursorPosition = Mouse.GetPosition(_container);
        if (cursorPosition.X > 0 && cursorPosition.X < _container.ActualWidth)
        {
            MoveRange(CalculateFullIntervals(change));
        }
    }

    /// <summary>
    /// A step that would take the lower edge below 0 or above UpperValue is ignored, but a new
    /// SliderRange is still published, which forces a redraw.
    /// </summary>
    private void MoveLowerThumb(int change)
    {
        var newValue = LowerValue + change;
        if (newValue <= UpperValue && newValue >= 0)
        {
            LowerValue = newValue;
        }
        CurrentSliderRange = new SliderRange(LowerValue, UpperValue);
    }

    /// <summary>
    /// Same rule for the upper edge, bounded by LowerValue and Maximum.
    /// </summary>
    private void MoveUpperThumb(int change)
    {
        var newValue = UpperValue + change;
        if (newValue >= LowerValue && newValue <= Maximum)
        {
            UpperValue = newValue;
        }
        CurrentSliderRange = new SliderRange(LowerValue, UpperValue); 
    }

    /// <summary>
    /// Shifts both edges by the same amount, keeping UpperValue - LowerValue; an overshoot pins the
    /// window to the nearest end instead of rejecting the move. Example: range 1..3 shifted by -3
    /// becomes 0..2, and with Maximum 9 range 6..8 shifted by 3 becomes 7..9.
    /// </summary>
    private void MoveRange(int change)
    {
        var currentDiff = UpperValue - LowerValue;
        var newUpValue = UpperValue + change;
        var newLowValue = LowerValue + change;
        if (newLowValue >= 0 && newUpValue <= Maximum)
        {
            UpperValue = newUpValue;
            LowerValue = newLowValue;
        }
        else if (newLowValue < 0)
        {
            LowerValue = 0;
            UpperValue = currentDiff;
        }
        else if (newUpValue > Maximum)
        {
            UpperValue = Maximum;
            LowerValue = Maximum - currentDiff;
        }
        CurrentSliderRange = new SliderRange(LowerValue, UpperValue);
    }

    /// <summary>
    /// The label, from the start of the lower interval to the end of the upper one, is refreshed
    /// only when both indexes fall inside AllIntervals. The middle thumb then spans the selected
    /// intervals and the repeat buttons span the rest. Example: with 10 px intervals, range 2..4
    /// and Maximum 9, the middle thumb is 30 px, the right button ceil(5*10+2) = 52 px and the left
    /// button ceil(2*10+3) = 23 px.
    /// </summary>
    private void ReDrawControls()
    {
        if (AllIntervals is { Count: > 0 } && LowerValue >= 0 && UpperValue < AllIntervals.Count)
        {
            var currentLower = AllIntervals.ElementAt(LowerValue);
            var currentUpper = AllIntervals.ElementAt(UpperValue);
            SelectedIntervalLabel = $@"{currentLower.GetStartDate():dd/MM/yy HH:mm} — {currentUpper.GetEndDate():dd/MM/yy HH:mm}";
        }
        _middleThumb.Width = Math.Max((UpperValue - LowerValue + 1) * _intervalWidth, 0);
        _rightRepeatButton.Width = Math.Ceiling(Math.Max((Maximum - UpperValue) * _intervalWidth + 2, 0));
        _leftRepeatButton.Width = Math.Ceiling(Math.Max(LowerValue * _intervalWidth + 3, 0));
    }

    /// <summary>
    /// Converts a pixel change to whole intervals, rounding toward negative infinity: at 10 px per
    /// interval 25 px gives 2 and -5 px gives -1.
    /// </summary>
    private int CalculateFullIntervals(double change)
    {
        return (int)Math.Floor(change / _intervalWidth);
    }

    /// <summary>
    /// The graph begins after the left thumb, so that width is subtracted before dividing, and the
    /// result is clamped to 0..Maximum. Example: a 10 px thumb, 20 px intervals and x = 75 give
    /// floor(65 / 20) = 3.
    /// </summary>
    private int GetIndexBelowCursor(double cursorPositionX)
    {
        var rawFloatIndex = (int)Math.Floor((cursorPositionX - _leftThumb.ActualWidth) / _intervalWidth);
        if (rawFloatIndex >= 0 && rawFloatIndex <= Maximum)
        {
            return rawFloatIndex;
        }
        if (rawFloatIndex > Maximum)
        {
            return Maximum;
        } 
        if (rawFloatIndex < 0)
        {
            return 0;
        }
        return -1;
    }

    /// <summary>
    /// The graph fills the space between the two thumbs, less a further 6 px.
    /// </summary>
    private double CalculateIntensityGraphWidth()
    {
        return _container.ActualWidth - LeftThumb.ActualWidth - RightThumb.ActualWidth - 6;
    }

    /// <summary>
    /// Sizing happens only when graph data exists. Example: a 406 px container with 10 px thumbs
    /// gives a 380 px graph, and for 19 intervals each is 20 px wide; the parts are then redrawn
    /// with the new width.
    /// </summary>
    protected override void OnRender(DrawingContext drawingContext)
    {
        base.OnRender(drawingContext);
        if (GraphValues is { Length: > 0 })
        {
            IntensityGraph.Width = Math.Max(CalculateIntensityGraphWidth(), 0);
            IntensityGraph.Margin =
                new Thickness(LeftThumb.ActualWidth, 2, RightThumb.ActualWidth, 2); //не знаю с чем связано, костыль
            _intervalWidth = IntensityGraph.Width / (Maximum + 1);
            ReDrawControls();
        }
    }
}
