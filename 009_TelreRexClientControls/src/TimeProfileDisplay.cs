/*
 * Shows time profiles as a weekly schedule: hour labels along the top and one TimeRangeDisplay per
 * weekday. Every redraw discards the day lists, re-sorts each profile's TimeRange into the seven
 * days its DaysOfWeek contains, and rebuilds the child controls. Three routes trigger a redraw:
 * items added to or removed from TimeProfiles through a CollectionChangedHandler, a
 * PropertyChanged event from any subscribed profile, and replacement of the TimeProfiles property
 * itself. Loaded recreates the collection handler and Unloaded disposes it, so the handler exists
 * only while the control is loaded.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TelreRex.Client.SDK;
using TelreRex.UICommon;
using TelreRex.UICommon.Collections;
using Orientation = System.Windows.Controls.Orientation;

namespace TelreRex.Client.Controls;

public partial class TimeProfileDisplay
{
    #region Dependency properties

    /// <summary>
    /// AffectsRender means assigning a new label collection re-runs OnRender, which recomputes the
    /// grid margin from the label count.
    /// </summary>
    public static readonly DependencyProperty LabelsProperty =
        DependencyProperty.Register(nameof(Labels), typeof(ObservableCollection<string>),
            typeof(TimeProfileDisplay), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

    public static readonly DependencyProperty TimeProfilesProperty =
        DependencyProperty.Register(nameof(TimeProfiles), typeof(ObservableCollection<TimeProfile>),
            typeof(TimeProfileDisplay), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

    /// <summary>
    /// Replaced with a fresh instance on every redraw, so holding a reference to the old dictionary
    /// yields stale, emptied lists.
    /// </summary>
    public static readonly DependencyProperty TimeRangesByDayDictionaryProperty =
        DependencyProperty.Register(nameof(TimeRangesByDayDictionary), typeof(Dictionary<string, ObservableCollection<TimeRange>>),
            typeof(TimeProfileDisplay), new PropertyMetadata(null));

    public Dictionary<string, ObservableCollection<TimeRange>> TimeRangesByDayDictionary
    {
        get { return (Dictionary<string, ObservableCollection<TimeRange>>)GetValue(TimeRangesByDayDictionaryProperty); }
        set { SetValue(TimeRangesByDayDictionaryProperty, value); }
    }

    public ObservableCollection<TimeProfile> TimeProfiles
    {
        get { return (ObservableCollection<TimeProfile>)GetValue(TimeProfilesProperty); }
        set { SetValue(TimeProfilesProperty, value); }
    }

    public ObservableCollection<string> Labels
    {
        get { return (ObservableCollection<string>)GetValue(LabelsProperty); }
        set { SetValue(LabelsProperty, value); }
    }
    #endregion
    
    /// <summary>
    /// Labels are filled once here and never rebuilt. Loaded and Unloaded are attached before the
    /// control can be shown.
    /// </summary>
    public TimeProfileDisplay()
    {
        InitializeComponent();
        FillLabels();

        Unloaded += OnUnloaded;
        Loaded += OnLoaded;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // Removing before adding leaves exactly one Unloaded subscription, whether or not a
        // previous unload already detached it.
        Unloaded -= OnUnloaded;
        Unloaded += OnUnloaded;
        // With no collection assigned there is nothing to watch or draw.
        if (TimeProfiles is not { } collection) { return; }
        _handler?.Dispose();
        _handler = new(collection,
            x => OnTimeProfileAdded(x),
            x => OnTimeProfileRemoved(x));
        // Unsubscribing before subscribing prevents duplicate PropertyChanged handlers on profiles
        // that OnPropertyChanged already subscribed before the first load.
        ProfilesUnsubscribe(collection);
        ProfilesSubscribe(collection);
        DrawProfiles();
    }

    /// <summary>
    /// Only the collection handler is disposed; per-profile PropertyChanged handlers stay attached,
    /// and OnLoaded re-attaches them without duplicates.
    /// </summary>
    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        Unloaded -= OnUnloaded;
        // The subscription removes itself and is restored on the next load.
        _handler?.Dispose();
    }

    /// <summary>
    /// Built from a collection plus callbacks that receive the added and removed profiles; null
    /// until a collection is assigned or the control loads.
    /// </summary>
    private CollectionChangedHandler<TimeProfile>? _handler;

    /// <summary>
    /// Handles three transitions of TimeProfiles: null to a collection, a collection to null, and
    /// one collection to another.
    /// </summary>
    protected override void OnPropertyChanged( DependencyPropertyChangedEventArgs e)
    {
        if (Equals(e.Property, TimeProfilesProperty))
        {
            // First assignment: nothing old to unsubscribe.
            if (e.NewValue is ObservableCollection<TimeProfile> collection && e.OldValue == null)
            {
                _handler?.Dispose();
                _handler = new(collection,
                    x => OnTimeProfileAdded(x),
                    x => OnTimeProfileRemoved(x));
                
                ProfilesSubscribe(collection);
                DrawProfiles();
            }
            else if (e.NewValue == null && e.OldValue is ObservableCollection<TimeProfile> timeProfiles)
            {
                // Clearing the property detaches everything but does not redraw, so the existing
                // day views remain on screen.
                _handler?.Dispose();
                ProfilesUnsubscribe(timeProfiles);
            }
            else if (e.NewValue is ObservableCollection<TimeProfile> newCollection
                     && e.OldValue is ObservableCollection<TimeProfile> oldCollection)
            {
                _handler?.Dispose();
                _handler = new(newCollection,
                    x => OnTimeProfileAdded(x),
                    x => OnTimeProfileRemoved(x));

                // The old collection is detached before the new one is attached, so its profiles
                // no longer trigger redraws.
                ProfilesUnsubscribe(oldCollection);
                ProfilesSubscribe(newCollection);
                DrawProfiles();
            }
        }

        base.OnPropertyChanged(e);
    }

    private void ProfilesSubscribe(IEnumerable<TimeProfile>? timeProfiles)
    {
        if (timeProfiles == null) { return; }
        foreach (var timeProfile in timeProfiles)
        {
            timeProfile.PropertyChanged += OnTimeProfileChanged;
        }
    }

    private void ProfilesUnsubscribe(IEnumerable<TimeProfile>? timeProfiles)
    {
        if (timeProfiles == null) { return; }
        foreach (var timeProfile in timeProfiles)
        {
            timeProfile.PropertyChanged -= OnTimeProfileChanged;
        }
    }

    private void OnTimeProfileChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        DrawProfiles();
    }

    /// <summary>
    /// A full rebuild every time: one profile edit recreates all seven day lists and their display
    /// controls.
    /// </summary>
    private void DrawProfiles()
    {
        ClearDictionary();
        ParseProfiles(TimeProfiles);
        SetTimeZonesViews();
    }

    private void OnTimeProfileAdded(IEnumerable<TimeProfile> profiles)
    {
        ProfilesSubscribe(profiles);
        DrawProfiles();
    }

    private void OnTimeProfileRemoved(IEnumerable<TimeProfile> profiles)
    {
        // The sequence is walked twice, so it is copied once first.
        var all = profiles.ToList();
        ProfilesUnsubscribe(all);
        foreach (var timeProfile in all)
        {
            foreach (var timeRangeCollection in TimeRangesByDayDictionary.Values)
            {
                // Remove takes out the first equal TimeRange in each day list. DrawProfiles then
                // rebuilds from TimeProfiles anyway.
                timeRangeCollection.Remove(timeProfile.TimeRange);
            }
        }
        DrawProfiles();
    }

    /// <summary>
    /// Creates one display per day list, seven in all. Each wraps the live ObservableCollection
    /// read-only, so later changes to that list appear in its display.
    /// </summary>
    private void SetTimeZonesViews()
    {
        UniformGrid.Children.Clear();
        foreach (var collection in TimeRangesByDayDictionary.Values)
        {
            var control = new TimeRangeDisplay
            {
                VerticalAlignment = VerticalAlignment.Center,
                TimeZones = new ReadOnlyObservableCollection<TimeRange>(collection)                 
            };
            UniformGrid.Children.Add(control);
        }
    }

    /// <summary>
    /// The old dictionary is emptied and then replaced with seven empty lists. These keys must
    /// match the strings used in ParseProfiles, or indexing there throws KeyNotFoundException.
    /// </summary>
    private void ClearDictionary()
    {
        TimeRangesByDayDictionary?.Clear();
        TimeRangesByDayDictionary = new Dictionary<string, ObservableCollection<TimeRange>>
        {
            { "Monday", [] },
            { "Tuesday", [] },
            { "Wednesday", [] },
            { "Thursday", [] },
            { "Friday", [] },
            { "Saturday", [] },
            { "Sunday", [] },
        };
    }

    /// <summary>
    /// A profile covering several days adds the same TimeRange object to each of those lists. For
    /// example, Monday and Friday put it in both "Monday" and "Friday". A null source leaves all
    /// seven lists empty.
    /// </summary>
    private void ParseProfiles(IEnumerable<TimeProfile>? timeProfiles)
    {
        if (timeProfiles == null) { return; }
        foreach (var timeProfile in timeProfiles)
        {
            if (timeProfile.DaysOfWeek.HasDay(DayOfWeek.Monday))
            {
                TimeRangesByDayDictionary["Monday"].Add(timeProfile.TimeRange);
            }
            if (timeProfile.DaysOfWeek.HasDay(DayOfWeek.Tuesday))
            {
                TimeRangesByDayDictionary["Tuesday"].Add(timeProfile.TimeRange);
            }
            if (timeProfile.DaysOfWeek.HasDay(DayOfWeek.Wednesday))
            {
                TimeRangesByDayDictionary["Wednesday"].Add(timeProfile.TimeRange);
            }
            if (timeProfile.DaysOfWeek.HasDay(DayOfWeek.Thursday))
            {
                TimeRangesByDayDictionary["Thursday"].Add(timeProfile.TimeRange);
            }
            if (timeProfile.DaysOfWeek.HasDay(DayOfWeek.Friday))
            {
                TimeRangesByDayDictionary["Friday"].Add(timeProfile.TimeRange);
            }
            if (timeProfile.DaysOfWeek.HasDay(DayOfWeek.Saturday))
            {
                TimeRangesByDayDictionary["Saturday"].Add(timeProfile.TimeRange);
            }
            if (timeProfile.DaysOfWeek.HasDay(DayOfWeek.Sunday))
            {
                TimeRangesByDayDictionary["Sunday"].Add(timeProfile.TimeRange);
            }
        }
    }

    /// <summary>
    /// 23:59:59 is 86399 s, and dividing by the 3600 s step gives about 23.9997 steps. The loop
    /// therefore runs for i = 0 to 23, producing "00:00" through "23:00". The final entry formats
    /// 24 hours, whose hours component under hh is 0, so it reads "00:00", for 25 labels in total.
    /// </summary>
    private void FillLabels()
    {
        Labels = [];

        var customTimeSpanFormat = @"hh\:mm";
        var endOfDayTimeSpan = new TimeSpan(23, 59, 59);
        var intervalStep = TimeSpan.FromHours(1);
        var labelStepInSeconds = intervalStep.TotalSeconds;
        var steps = endOfDayTimeSpan.TotalSeconds / labelStepInSeconds;

        for (var i = 0; i < steps; i++)
        {
            var labelTimeSpan = TimeSpan.FromSeconds(i * labelStepInSeconds);
            Labels.Add(labelTimeSpan.ToString(customTimeSpanFormat));
        }
        Labels.Add(TimeSpan.FromHours(24).ToString(customTimeSpanFormat));
    }

    /// <summary>
    /// Each label gets an even share of LabelsControl's width, and the grid is inset by half a
    /// share on each side. For example, 500 units and 25 labels give 20 each and a margin of 10 on
    /// the left and right.
    /// </summary>
    protected override void OnRender(DrawingContext drawingContext)
    {
        var labelWidth = LabelsControl.ActualWidth/Labels.Count;

        UniformGrid.Margin = new Thickness(labelWidth / 2, 0, labelWidth / 2, 0);

        base.OnRender(drawingContext);
    }
}
