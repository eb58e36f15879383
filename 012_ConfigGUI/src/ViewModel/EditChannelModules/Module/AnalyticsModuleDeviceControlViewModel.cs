/*
 * Edits the device-control detector of an analytics channel. Zones are polygons on the shared
 * constructor figure, each paired by position with a ZoneTimeData in Times that holds its activity
 * and inactivity alarm times in seconds. OnParameterInitialized loads the stored interval, areas
 * and per-zone times from the DeviceControl detector entry, then InitDetectorSettings adds the
 * areas as shapes. ShapesOnAdd inserts a Times entry at the new shape's index, and ShapesOnRemove
 * removes the entry at the removed index. InternalApply writes the zone polygons and both time
 * lists back to the detector, and StoredInterval is written in minutes whenever it changes.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Config.GUI.Helpers.Wpf;
using ConfigGUI.View.EditChannelModules.Module;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using ConfigGUI.Model;
using RendaTra;

namespace ConfigGUI.ViewModel.EditChannelModules.Module;

using System;
using System.Collections.Generic;

public sealed class AnalyticsModuleDeviceControlViewModel : ObjectedAnalyticsModuleBase<AnalyticsModuleDeviceControl>
{
    /// <summary>
    /// Seconds assigned by the reset commands when a zone's time is zero or below.
    /// </summary>
    private const double DefaultTime = 2.0;
    
    private int _storedInterval;
    
    /// <summary>
    /// Upper bound on deletable unrestricted shapes; once it is reached, IsMaxZoneCount becomes
    /// true.
    /// </summary>
    private readonly int _maxZoneCount = 4;
    private bool _isCancelSize;
    private bool _isMaxZoneCount;

    public override DeviceControlDetectorSettings Detector => (DeviceControlDetectorSettings)ChannelInfo!
        .AnalyticsChannel
        .Analytics
        .Detectors.First(d => d.Key == AnalyticsDetectorType.DeviceControl).Value;
    public ObservableCollection<ZoneTimeData> Times { get; set; } = [];
    /// <summary>
    /// Bounds, in whole minutes, that OnParameterInitialized clamps StoredInterval into.
    /// </summary>
    public TimeSpan MinStoredTime { get; } = TimeSpan.FromMinutes(1);
    public TimeSpan MaxStoredTime { get; } = TimeSpan.FromMinutes(20);

    public int StoredInterval
    {
        get => _storedInterval;
        set => RaisePropertyChanged(ref _storedInterval, value);
    }

    public bool IsMaxZoneCount
    {
        get => _isMaxZoneCount;
        set => RaisePropertyChanged(ref _isMaxZoneCount, value);
    }

    private List<Polygon> Areas { get; set; } = null!;
    public ICommand AddZoneCommand { get; }
    public ICommand ResetActiveTimeCommand { get; }
    public ICommand ResetInactiveTimeCommand { get; }
    
    public AnalyticsModuleDeviceControlViewModel(AnalyticServiceHttp httpService) : base(httpService)
    {
        ResetActiveTimeCommand = new RelayCommand<ZoneTimeData>(ResetActiveTime);
        ResetInactiveTimeCommand = new RelayCommand<ZoneTimeData>(ResetInactiveTime);
        AddZoneCommand = new CommandHandler(AddZone, null);
    }

    /// <summary>
    /// A positive inactivity time is cleared to 0 only while the activity time is also positive, so
    /// both are never cleared by this command; a zero or negative value becomes DefaultTime. For
    /// example, activity 5 with inactivity 5 becomes 5 and 0, while 0 and 5 stays unchanged.
    /// </summary>
    private void ResetInactiveTime(ZoneTimeData zone)
    {
        if (zone == null)
            return;
        
        if (zone.InactivityTime > 0)
        {
            zone.InactivityTime = zone.ActivityTime > 0 ? 0 : zone.InactivityTime;
        }
        else
        {
            zone.InactivityTime = DefaultTime;
        }
    }

    /// <summary>
    /// Mirrors ResetInactiveTime with the roles swapped. For example, activity 0 becomes 2.0, and
    /// activity 5 is cleared only when inactivity is above 0.
    /// </summary>
    private void ResetActiveTime(ZoneTimeData zone)
    {
        if (zone == null)
            return;
        
        if (zone.ActivityTime > 0)
        {
            zone.ActivityTime = zone.InactivityTime > 0 ? 0 : zone.ActivityTime;
        }
        else
        {
            zone.ActivityTime = DefaultTime;
        }
    }

    protected override void ShapesOnCollectionChanged(object? a, NotifyCollectionChangedEventArgs? __)
    {
        // The limit counts deletable unrestricted shapes, while the lock counts unrestricted
        // polygons. With exactly one zone, that zone cannot be deleted; with more, every zone
        // becomes deletable again.
        IsMaxZoneCount = Shapes.Count(sh => sh.CanBeDeleted && !sh.IsRestricted) >= _maxZoneCount;
        //если только одна зона - у нее не может быть удалена
        if (Shapes.Count(sh => !sh.IsRestricted && sh.IsPolygon) == 1)
        {
            Shapes.First(sh => !sh.IsRestricted && sh.IsPolygon).
                CanBeDeleted = false;
        }
        else
        {
            foreach (var shape in Shapes.Where(sh => !sh.IsRestricted && sh.IsPolygon))
            {
                shape.CanBeDeleted = true;
            }
        }
    }

    protected override void InitDetectorSettings()
    {
        base.InitDetectorSettings();
        AddExistingShapes();
    }

    private void AddExistingShapes()
    {
        // Ids here start at 1, while AddZone starts at 0 when Shapes is empty.
        int id = 1;
        foreach (var area in Areas)
        {
            var points = new List<System.Windows.Point>();
            foreach (var pointF in area.Points)
            {
                float tempX = (float)pointF.X;
                float tempY = (float)pointF.Y;
                points.Add(new (tempX, tempY));
            }

            var shapeRule = new ShapeRule(id, "Зона активности", true, false, true, [.. points], isCorrectSurround: true);
            Shapes.Add(shapeRule);

            id++;
        }
    }

    private void AddZone()
    {
        // The new zone is a square of side 0.3 centred at 0.5. The offset is (1.0 - 0.3) / 2 =
        // 0.35, giving corners at 0.35 and 0.65 on each axis.
        const double cellSize = 0.3;
        const double doubleOffset = (1.0 - cellSize) / 2;

        int id = Shapes.Count != 0 ? Shapes.Last().ID + 1 : 0;

        var addedShape = new ShapeRule(id, "Зона активности", true, false, true,
            new System.Windows.Point[]
            {
                new(doubleOffset, doubleOffset),
                new(doubleOffset + cellSize, doubleOffset),
                new(doubleOffset + cellSize, doubleOffset + cellSize),
                new(doubleOffset, doubleOffset + cellSize)
            },
            isCorrectSurround: true);
        Shapes.Add(addedShape);
        // Apply is called right after the add, so the new zone is applied without a separate step.
        Apply();
    }

    protected override void InternalApply()
    {
        if (_constructorFigure == null)
            return;

        // This keeps unrestricted polygons, which is how AddZone and AddExistingShapes create
        // zones; the restricted ones are the size rectangles.
        Areas = [.. Shapes
            .Where(sh => sh.IsPolygon && !sh.IsRestricted)
            .Select(s =>
            {
                return new Polygon
                {
                    Points = s.Points.Select(GeometryHelper.ToAnalyticsPoint).ToArray()
                };
            })];
        Detector.Areas = Areas.ToList();

        // Times are copied by index, so the i-th pair of times belongs to the i-th area only while
        // Times follows the same order as the zone shapes.
        int zoneTimeCount = Times.Count;

        var inactivityTimes = new List<TimeSpan>();
        var activityTimes = new List<TimeSpan>();
        
        for (int index = 0; index < zoneTimeCount; index++)
        {
            // ZoneTimeData holds seconds; a value of 5 becomes a five-second TimeSpan.
            var activity = TimeSpan.FromSeconds(Times[index].ActivityTime);
            activityTimes.Add(activity);
            
            var inactivity = TimeSpan.FromSeconds(Times[index].InactivityTime);
            inactivityTimes.Add(inactivity);
        }
        
        Detector.AreasActivityAlarmTime = activityTimes.AsReadOnly();
        Detector.AreasInactivityAlarmTime = inactivityTimes.AsReadOnly();
    }

    protected override void SetMinSize() =>
        Detector.MinObjectSize = GetMinSize();

    protected override void SetMaxSize() =>
        Detector.MaxObjectSize = GetMaxSize();

    protected override void ShapesOnAdd(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // Shapes added while a min or max object size is being edited get no Times entry.
        if (IsEditMaxObjectSizeMode || IsEditMinObjectSizeMode)
            return;

        int index = e.NewStartingIndex;
        // The id is one past the highest existing id, or 1 when Times is empty, and both times
        // start at 5 seconds.
        int id = Times.Count > 0 ? Times.Max(x => x.ID) + 1 : 1;
        var zoneTime = new ZoneTimeData(id, TimeSpan.FromSeconds(5), TimeSpan.FromSeconds(5));
        // Inserted at the shape's own index to keep Times aligned with the shapes.
        Times.Insert(index, zoneTime);
    }

    protected override void ShapesOnRemove(object sender, NotifyCollectionChangedEventArgs e)
    {
        // While an object-size edit is being cancelled, removals are ignored entirely.
        if (IsCancelObjectSizeMode)
            return;
        
        var deleted = (ShapeRule)e.OldItems![0]!;
        Shapes.Remove(deleted);
        int index = e.OldStartingIndex;

        if (_isCancelSize)
        {
            _isCancelSize = false;
            return;
        }
        
        // A negative OldStartingIndex gives no position, so Times is left unchanged.
        if(index < 0)
            return;
        
        Times.RemoveAt(index);
    }

    protected override void OnParameterInitialized()
    {
        base.OnParameterInitialized();

        OnParameterObjectInitialized(Detector.MinObjectSize, Detector.MaxObjectSize);

        int minStoredTimeMin = (int)MinStoredTime.TotalMinutes;
        int maxStoredTimeMin = (int)MaxStoredTime.TotalMinutes;
        int currentStoredIntervalMin = (int)Detector.StoredInterval.TotalMinutes;
        
        // Clamps the detector's interval, truncated to whole minutes, into 1 to 20. For example,
        // 45 gives 20, 0 gives 1, and 7.5 gives 7.
        StoredInterval = Math.Max(Math.Min(maxStoredTimeMin, currentStoredIntervalMin), minStoredTimeMin);

        Areas = [.. Detector.Areas];

        int zoneCount = Detector.Areas.Count;
        // Per-zone times are loaded only when both time lists hold one entry per area; otherwise
        // Times keeps its previous contents.
        if (zoneCount == Detector.AreasInactivityAlarmTime.Count && 
            zoneCount == Detector.AreasActivityAlarmTime.Count)
        {
            Times = [];
            for (int currentThresholdIndex = 0; currentThresholdIndex < zoneCount; currentThresholdIndex++)
            {
                // Ids start at 1 and follow the order of the areas.
                var zoneTimeData = new ZoneTimeData(currentThresholdIndex + 1,
                    Detector.AreasActivityAlarmTime[currentThresholdIndex],
                    Detector.AreasInactivityAlarmTime[currentThresholdIndex]);
                Times.Add(zoneTimeData);
            }
        }
        
        // Runs after Areas is set, because AddExistingShapes reads it.
        InitDetectorSettings();
    }

    protected override void OnPropertyChanged(string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        if (propertyName == nameof(StoredInterval))
        {
            // The view model keeps whole minutes, which are converted back to a TimeSpan for the
            // detector.
            Detector.StoredInterval = TimeSpan.FromMinutes(StoredInterval);
        }
    }
}
