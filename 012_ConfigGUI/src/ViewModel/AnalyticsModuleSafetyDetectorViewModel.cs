using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using ConfigGUI.Model;
using ConfigGUI.View.EditChannelModules.Module;
using ConfigGUI.ViewModel.EditChannelModules.Module;
using Config.GUI.Helpers.Wpf;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using RendaTra;
using Polygon = TelreRex.Analytics.SDK.Polygon;

namespace ConfigGUI.ViewModel;

/// <summary>
/// Edits safety zones and optional motion zones. Safety zones use IDs 0 to 3. Each paired motion
/// zone uses its safety zone's ID plus MotionShapeRule.OffsetId, so 4 to 7. The two ranges stay
/// apart only while OffsetId equals MaxZoneCount.
/// </summary>
public sealed class AnalyticsModuleSafetyDetectorViewModel : ObjectedAnalyticsModuleBase<AnalyticsModuleSafetyDetectorView>
{
    private const int MaxZoneCount = 4;
    private readonly ObservableCollection<BodyPart> _availableBodyParts;
    private bool _isMaxZoneCount;
    private bool _isSkeletonTrackingEnabled;
    private double _reactionTime;
    private float _reactionTimeSeconds;
    private bool _useMotion;
    private BodyPart _bodyParts;

    /// <summary>
    /// Throws if the channel has no safety detector entry.
    /// </summary>
    public override SafetyDetectorSettings Detector => 
        (SafetyDetectorSettings)ChannelInfo.AnalyticsChannel.Analytics.Detectors.First(d => d.Key == AnalyticsDetectorType.SafetyControl).Value;
    
    public ObservableCollection<BodyPart> AvailableBodyParts 
        { get => _availableBodyParts; private init => RaisePropertyChanged(ref _availableBodyParts, value);}

    public bool IsMaxZoneCount
    {
      get => _isMaxZoneCount;
      private set => RaisePropertyChanged(ref _isMaxZoneCount, value);
    }

    public bool UseMotion
    {
        get => _useMotion;
        set
        {
            RaisePropertyChanged(ref _useMotion, value);
            if (_useMotion == true)
            {
                // ToArray takes a snapshot because the loop adds to Shapes, which cannot change
                // while it is being enumerated.
                SafetyShapeRule[] safetyZones = Shapes.OfType<SafetyShapeRule>().ToArray(); 
                foreach (SafetyShapeRule zone in safetyZones) 
                    Shapes.Add(MotionShapeRule.Create(zone.ID + MotionShapeRule.OffsetId, zone));
            }
            else
            {
                // Snapshot for the same reason, since the loop removes from Shapes.
                MotionShapeRule[] motionZones = Shapes.OfType<MotionShapeRule>().ToArray(); 
                foreach (MotionShapeRule zone in motionZones) 
                    Shapes.Remove(zone);
            }
        }
    }

    public bool IsSkeletonTrackingEnabled { 
        get => _isSkeletonTrackingEnabled;
        private set => RaisePropertyChanged(ref _isSkeletonTrackingEnabled, value);
    }

    public double ReactionTime 
    {
        get => _reactionTime;
        set
        {
            RaisePropertyChanged(ref _reactionTime, value);
            ReactionTimeSeconds = ReactionTimeHelper.GetReactionTimeSecond(ReactionTime);
        }
    }

    public float ReactionTimeSeconds
    {
        get => _reactionTimeSeconds;
        set => RaisePropertyChanged(ref _reactionTimeSeconds, value);
    }

    public BodyPart BodyParts
    {
        get => _bodyParts;
        set
        {
            // None is ignored, so the property keeps its previous value instead of clearing every
            // part.
            if(value != BodyPart.None)
                RaisePropertyChanged(ref _bodyParts, value);
        }
    }

    public ICommand AddZoneCommand { get; }
    
    public AnalyticsModuleSafetyDetectorViewModel(AnalyticServiceHttp httpService) : base(httpService)
    {
        AddZoneCommand = new CommandHandler(AddZones);
        AvailableBodyParts = new ObservableCollection<BodyPart>([
            BodyPart.Head,
            BodyPart.Shoulders,
            BodyPart.Waist,
            BodyPart.Legs
        ]);
    }
    
    protected override void SetMinSize() => Detector.MinHumanSize = GetMinSize();

    protected override void SetMaxSize() => Detector.MaxHumanSize = GetMaxSize();

    /// <summary>
    /// Only unrestricted polygon safety zones count toward the limit.
    /// </summary>
    protected override void ShapesOnCollectionChanged(object _, NotifyCollectionChangedEventArgs __) 
        => IsMaxZoneCount = Shapes.OfType<SafetyShapeRule>()
                .Count(sh => sh is { IsRestricted: false, IsPolygon: true }) >= 
            MaxZoneCount;

    private void AddZones()
    {
        // Picks the lowest free ID in 0 to 3, so a deleted zone's ID is reused. First throws when
        // all four are taken.
        int id = Enumerable.Range(0, MaxZoneCount).Except(Shapes.OfType<SafetyShapeRule>().Select(r => r.ID)).First();

        SafetyShapeRule rule = SafetyShapeRule.Create(id, AutoRemoveMotionZone);
        Shapes.Add(rule);
        if(UseMotion) Shapes.Add(MotionShapeRule.Create(rule.ID + MotionShapeRule.OffsetId, rule));
    }
    
    /// <summary>
    /// Runs when a safety zone is deleted. The type check ensures only a motion zone with the
    /// paired ID is removed.
    /// </summary>
    private void AutoRemoveMotionZone(int safetyZoneIndex)
    {
        ShapeRule? ruleToDel =
            Shapes.FirstOrDefault(r => r.ID == (safetyZoneIndex + MotionShapeRule.OffsetId));
		
        if(ruleToDel is MotionShapeRule) Shapes.Remove(ruleToDel);
    }

    protected override void InitDetectorSettings()
    {
       
        // A safety zone's ID is its position in the saved list.
        SafetyShapeRule[] safetyShapeRules = 
            Detector.SafetyZones.Select((r,i) => SafetyShapeRule.Create(i, AutoRemoveMotionZone,
                r.Points.Select(p => new Point(p.X, p.Y)).ToArray())
            ).ToArray();
        
        // Motion zone i pairs with safety zone i and takes its color. Saved data with more motion
        // zones than safety zones would index past the array.
        MotionShapeRule[] motionShapeRules = Detector.MotionZones
            .Select((r, i) => MotionShapeRule.Create(i + MotionShapeRule.OffsetId,
                safetyShapeRules[i].Color,
                r.Points.Select(p => new Point(p.X, p.Y)).ToArray())).ToArray();
        
        foreach (SafetyShapeRule shapeRule in safetyShapeRules) 
            Shapes.Add(shapeRule);
        
        foreach (MotionShapeRule shapeRule in motionShapeRules) 
            Shapes.Add( shapeRule);
    }

    protected override void InternalApply()
    {
        if(_constructorFigure is null)
          return;
      
        // Zones are saved in Shapes order. On load, list position becomes the ID and the pairing.
        Detector.SafetyZones = Shapes.OfType<SafetyShapeRule>().Select(s =>
        {
            var poly = new Polygon();
            poly.Points = s.Points.Select(Model.GeometryHelper.ToAnalyticsPoint).ToArray();
            return poly;
        }).ToArray();
      
        Detector.MotionZones = Shapes.OfType<MotionShapeRule>().Select(s =>
        {
            var poly = new Polygon();
            poly.Points = s.Points.Select(Model.GeometryHelper.ToAnalyticsPoint).ToArray();
            return poly;
        }).ToArray();

        Detector.Parts = BodyParts;
        Detector.UseMotion = UseMotion;
        // The seconds value is what gets saved. The ReactionTime setter is what keeps it in step
        // with ReactionTime.
        Detector.ReactionTime = TimeSpan.FromSeconds(ReactionTimeSeconds);
    }

    protected override void OnParameterInitialized()
    {
        base.OnParameterInitialized();
        // These backing fields are written directly so their setters do not run. The UseMotion
        // setter would add motion zones on top of the ones InitDetectorSettings loads. The
        // ReactionTime setter would recompute seconds that are read from the detector below.
        _reactionTime = ReactionTimeHelper.GetReactionTimeFloat(Detector.ReactionTime.TotalSeconds);
        _useMotion = Detector.UseMotion;
        IsSkeletonTrackingEnabled = ChannelInfo.AnalyticsChannel.Analytics.Analyse.SkeletonTracking;
        OnParameterObjectInitialized(Detector.MinHumanSize, Detector.MaxHumanSize);
        ReactionTimeSeconds = (float)Detector.ReactionTime.TotalSeconds;
        BodyParts = Detector.Parts;
        
        InitDetectorSettings();
    }

    private class SafetyShapeRule : ShapeRule
    {
        private readonly Action<int> _removePair;
        public static SafetyShapeRule Create(int id, Action<int> removePair, Point[]? points = null)
        {
            // The default zone is a centered square of side 0.3. pos is (1 - 0.3) / 2 = 0.35, so
            // the corners run from 0.35 to 0.65.
            const double zoneSize = 0.3;
            const double pos = (1 - zoneSize) / 2;
            points ??= [
                new Point(pos, pos),
                new Point(pos + zoneSize, pos),
                new Point(pos + zoneSize, pos + zoneSize),
                new Point(pos, pos + zoneSize),
            ];
            // The ID doubles as the z-index.
            return new SafetyShapeRule(id, points, id, removePair);
        }

        private SafetyShapeRule(int id, Point[] points, int zIndex, Action<int> removePair) : base(id, "Зона контроля безопасности", true, false, true, points, true, 8, 3, false, null, null, "5 2")
        {
            ZIndex = zIndex;
            _removePair = removePair;
        }

        /// <summary>
        /// Deleting a safety zone also deletes its paired motion zone.
        /// </summary>
        public override void OnDeleted() => _removePair(ID);
    }
    
    
    private class MotionShapeRule : ShapeRule
    {
        public const int OffsetId = 4;
        private const string ZoneName = "Зона определения движения";
        
        public static MotionShapeRule Create(int id, SafetyShapeRule safetyShapeRule) =>
            new MotionShapeRule(id, id, safetyShapeRule.Points, safetyShapeRule.Color);

        public static MotionShapeRule Create(int id, Color color, Point[] points) =>
            new MotionShapeRule(id, id, points, color);
        
        /// <summary>
        /// Labels are numbered from 1 per safety zone: ID 4 shows as "1." and ID 7 as "4.".
        /// </summary>
        private MotionShapeRule(int id, int zIndex, Point[] points, Color color) : base(id, ZoneName, true, false, false, points, true, 8, 3, false, $"{id + 1 - OffsetId}. {ZoneName}", color, string.Empty)
        {
            ZIndex = zIndex;
        }
    }
}
