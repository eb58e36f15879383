/*
 * A user control for picking a span of the day on a two-thumb slider, whose positions count Steps
 * from midnight. SelectedTimeRange and the slider are synced both ways: setting the property moves
 * the thumbs through SetTimeRange and reads the result back, while moving a thumb rebuilds the
 * range in UpdateSelectedTimeRangeBySlider. _ignoreSliderChanges mutes the slider events while
 * code moves the slider itself. A Step change rescales the slider and re-places the current range;
 * a LabelsStep change rebuilds the list of time labels.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using LambdaConverters;
using MahApps.Metro.Controls;

namespace TelreRex.UICommon.Controls;

public partial class TimeRangeSelector : UserControl
{
    public const string LabelFormat = @"hh\:mm";
    
    /// <summary>
    /// One second short of a full day; it bounds Step, LabelsStep and the range length, and sets
    /// the slider's scale.
    /// </summary>
    public static TimeSpan MaxTime { get; } = new TimeSpan(23, 59, 59);
    public static TimeSpan MinTime { get; } = TimeSpan.Zero;
    
    private static readonly DependencyProperty SelectedTimeRangeProperty = DependencyProperty.Register(
        nameof(SelectedTimeRange),
        typeof(TimeRange), typeof(TimeRangeSelector),
        new UIPropertyMetadata(TimeRange.AllDay, SelectedTimeRangePropertyChanged),
        ValidateSelectedTimeRangeValue);
    
    public TimeRange SelectedTimeRange
    {
        get => (TimeRange) GetValue(SelectedTimeRangeProperty);
        set => SetValue(SelectedTimeRangeProperty, value);
    }
    
    /// <summary>
    /// Defaults to one hour; each slider unit is one Step.
    /// </summary>
    private static readonly DependencyProperty StepProperty = DependencyProperty.Register(
        nameof(Step),
        typeof(TimeSpan), typeof(TimeRangeSelector),
        new UIPropertyMetadata(TimeSpan.FromHours(1), StepPropertyChanged),
        ValidateStepPropertyValue);
    
    public TimeSpan Step
    {
        get => (TimeSpan) GetValue(StepProperty);
        set => SetValue(StepProperty, value);
    }
    
    /// <summary>
    /// Defaults to one hour; it spaces the labels only and is independent of Step.
    /// </summary>
    private static readonly DependencyProperty LabelsStepProperty = DependencyProperty.Register(
        nameof(LabelsStep),
        typeof(TimeSpan), typeof(TimeRangeSelector),
        new UIPropertyMetadata(TimeSpan.FromHours(1), LabelsStepPropertyPropertyChanged),
        LabelsStepPropertyValidateValue);
    
    public TimeSpan LabelsStep
    {
        get => (TimeSpan) GetValue(LabelsStepProperty);
        set => SetValue(LabelsStepProperty, value);
    }

    private ObservableCollection<string> _labels = new ObservableCollection<string>();
    
    /// <summary>
    /// True while code sets slider values, so the resulting events are not written back as a user
    /// change; it is always reset in a finally block.
    /// </summary>
    private bool _ignoreSliderChanges;

    public TimeRangeSelector()
    {
        _ = ValueConverter.Create<double, string>(args => GetToolTipForValue(args.Value), null);
        
        // InitializeComponent creates Slider and LabelsList, which InitializeControl uses, so this
        // order must stay.
        InitializeComponent();
        InitializeControl();

        Slider.LowerValueChanged += SliderOnValueChanged;
        Slider.UpperValueChanged += SliderOnValueChanged;

        Unloaded += OnUnloaded;
        Loaded += OnLoaded;
    }

    /// <summary>
    /// Maps a slider position in steps to a time: with a 30-minute Step, position 3 is 5400
    /// seconds, shown as 01:30.
    /// </summary>
    private string GetToolTipForValue(double value)
    {
        var time = TimeSpan.FromSeconds(Step.TotalSeconds * value);
        return time.ToString(LabelFormat);
    }

    /// <summary>
    /// Unhooks the slider events; they are hooked again when the control is loaded again.
    /// </summary>
    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        Unloaded -= OnUnloaded;
        Slider.LowerValueChanged -= SliderOnValueChanged;
        Slider.UpperValueChanged -= SliderOnValueChanged;
    }

    /// <summary>
    /// Removing before adding leaves exactly one subscription of each handler however often the
    /// control loads, including the first load after the constructor has already subscribed.
    /// </summary>
    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        Unloaded -= OnUnloaded;
        Unloaded += OnUnloaded;
        Slider.LowerValueChanged -= SliderOnValueChanged;
        Slider.LowerValueChanged += SliderOnValueChanged;
        Slider.UpperValueChanged -= SliderOnValueChanged;
        Slider.UpperValueChanged += SliderOnValueChanged;
    }

    private void SliderOnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
    {
        if (_ignoreSliderChanges)
        {
            return;
        }
        
        UpdateSelectedTimeRangeBySlider();
    }

    /// <summary>
    /// Converts thumb positions back to times; with a one-hour Step, positions 9 and 17.5 give
    /// 09:00 to 17:30.
    /// </summary>
    private void UpdateSelectedTimeRangeBySlider()
    {
        var stepSeconds = Step.TotalSeconds;
        
        var start = TimeSpan.FromSeconds(stepSeconds * Slider.LowerValue);
        var end = TimeSpan.FromSeconds(stepSeconds * Slider.UpperValue);

        SelectedTimeRange = new TimeRange(start, end);
    }

    /// <summary>
    /// Sets the slider scale from Step: with one hour the maximum is 86399 / 3600, about 23.9997,
    /// so the upper thumb stops one second before 24:00. The stored range is then re-placed in the
    /// new units and the labels are rebuilt.
    /// </summary>
    private void InitializeControl()
    {
        var stepSeconds = Step.TotalSeconds;
        // Validation rejects a zero Step, so this division stays finite.
        var totalSteps = MaxTime.TotalSeconds / stepSeconds;
        try
        {
            // Changing the scale may move the thumbs; those events are ignored so the stored range
            // is not overwritten before SetTimeRange re-places it.
            _ignoreSliderChanges = true;
            Slider.Minimum = 0;
            Slider.Maximum = totalSteps;
        }
        finally
        {
            _ignoreSliderChanges = false;
        }

        SetTimeRange(SelectedTimeRange);

        FillLabels();
    }

    private void FillLabels()
    {
        // A new collection replaces the old one rather than being cleared, and is handed to
        // LabelsList below.
        _labels = new ObservableCollection<string>();

        var stepSeconds = LabelsStep.TotalSeconds;
        var stepsCount = MaxTime.TotalSeconds / stepSeconds;
        // With a one-hour LabelsStep the count is about 23.9997, so indexes 0 to 23 give 00:00
        // through 23:00.
        for (int index = 0; index < stepsCount; index++)
        {
            var labelTime = TimeSpan.FromSeconds(index * stepSeconds);
            _labels.Add(labelTime.ToString(LabelFormat));
        }
        
        // One closing entry, built from a 24-hour span, follows the loop.
        _labels.Add(TimeSpan.FromHours(24).ToString(LabelFormat));

        LabelsList.ItemsSource = _labels;
    }

    /// <summary>
    /// Positions the thumbs in units of Step, then reads the slider back into SelectedTimeRange, so
    /// the stored range becomes whatever the slider ended up holding.
    /// </summary>
    private void SetTimeRange(TimeRange timeRange)
    {
        var stepSeconds = Step.TotalSeconds;
        
        var start = timeRange.Start.TotalSeconds / stepSeconds;
        var end = timeRange.End.TotalSeconds / stepSeconds;

        try
        {
            _ignoreSliderChanges = true;
            
            Slider.LowerValue = start;
            Slider.UpperValue = end;
            
            UpdateSelectedTimeRangeBySlider();
        }
        finally
        {
            _ignoreSliderChanges = false;
        }
    }

    /// <summary>
    /// Rejects zero, negative values and anything past 23:59:59; WPF then refuses the assignment
    /// with an exception.
    /// </summary>
    private static bool ValidateStepPropertyValue(object value)
    {
        var newValue = (TimeSpan) value;
        
        if (newValue <= MinTime || newValue > MaxTime)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Only the length is checked: End before Start, or a span longer than 23:59:59, is refused,
    /// while Start and End themselves are not bounded here.
    /// </summary>
    private static bool ValidateSelectedTimeRangeValue(object value)
    {
        var timeRange = (TimeRange) value;
        var timeSpan = timeRange.End - timeRange.Start;

        if (timeSpan < MinTime || timeSpan > MaxTime)
        {
            return false;
        }

        return true;
    }
    
    /// <summary>
    /// Rescales the whole control, including slider scale, thumb positions and labels.
    /// </summary>
    private static void StepPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (object.Equals(e.OldValue, e.NewValue))
        {
            return;
        }

        var self = GetSelf(d);

        self.InitializeControl();
    }

    /// <summary>
    /// Routes an outside assignment to the thumbs; SetTimeRange then stores the slider's reading of
    /// it.
    /// </summary>
    private static void SelectedTimeRangePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (object.Equals(e.OldValue, e.NewValue))
        {
            return;
        }

        var self = GetSelf(d);
        
        self.SetTimeRange((TimeRange) e.NewValue);
    }
    
    private static TimeRangeSelector GetSelf(DependencyObject dependencyObject)
    {
        return (TimeRangeSelector) dependencyObject;
    }
    
    private static bool LabelsStepPropertyValidateValue(object value)
    {
        var newValue = (TimeSpan) value;
        
        if (newValue <= MinTime || newValue > MaxTime)
        {
            return false;
        }

        return true;
    }
    
    /// <summary>
    /// Unlike the Step callback, this one has no equality check, so any call rebuilds the labels.
    /// </summary>
    private static void LabelsStepPropertyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var self = GetSelf(d);
        self.FillLabels();
    }
}
