/*
 * Edits the settings of the automatic plate detector for one channel. Detector finds the
 * AutoPlateCore entry among the channel's analytics detectors, and each change to Mode,
 * MinEventsPeriod, CountryGroups and the min/max sizes is written straight into it.
 * OnParameterInitialized reads the stored values and sets the per-group checkboxes, and their
 * enabled state, from the active server's license options. It then calls InitDetectorSettings,
 * which adds the detection-zone rectangle to Shapes as shape 2. That shape is taken off while a
 * size-edit mode is on and rebuilt from Detector.Roi when both modes are off; saving reads the
 * rectangle back into Detector.Roi.
 */
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using System.Windows.Media;
using ConfigGUI.View.EditChannelModules.Module;
using JetBrains.Annotations;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel.EditChannelModules.Module;

public sealed class AnalyticsModuleAutoPlateCoreViewModel : ObjectedAnalyticsModuleBase<AnalyticsModuleAutoPlateCoreView>
{
    /// <summary>
    /// ID that marks the ROI shape; AddRoi creates the shape with it and RoiToDetectorSettings
    /// finds it with First, so both must use this same value.
    /// </summary>
    private const int RoiShapeID = 2;
    
    /// <summary>
    /// Looked up on every access: takes the first detector keyed AutoPlateCore and casts it, so
    /// First throws InvalidOperationException when the channel has no such detector, and the cast
    /// throws if its settings are of another type.
    /// </summary>
    public override AutoPlateCoreDetectorSettings Detector => (AutoPlateCoreDetectorSettings)
        this.ChannelInfo.AnalyticsChannel.Analytics.Detectors.First(d => 
            d.Key == AnalyticsDetectorType.AutoPlateCore) // ВАЖНО! у разных аналитик может быть разный тип детектора !!!
        .Value;

    /// <summary>
    /// Группы стран
    /// </summary>
    public CountryGroups CountryGroups
    {
        get => _countryGroups;
        // Each change raises PropertyChanged, and OnPropertyChanged then copies the value to
        // Detector.CountryGroups, so every Is*Group setter that changes the flags also writes
        // through to the detector.
        set => RaisePropertyChanged(ref _countryGroups, value);
    }
    /// <summary>
    /// Mode and MinEventsPeriod are copied into the detector by OnPropertyChanged on each change.
    /// </summary>
    private ModeFilter _mode;
    public ModeFilter Mode
    {
        get => _mode;
        set => RaisePropertyChanged(ref _mode, value);
    }

    private int _minEventsPeriod;

    public int MinEventsPeriod
    {
        get => _minEventsPeriod;
        set => RaisePropertyChanged(ref _minEventsPeriod, value);
    }
    
    /// <summary>
    /// The *GroupIsEnabled flags start true and are recomputed from the license only for groups
    /// missing from the stored CountryGroups, so a group saved as selected keeps its checkbox
    /// enabled.
    /// </summary>
    private bool _russiaGroupIsEnabled = true;
    public bool RussiaGroupIsEnabled
    {
        get => _russiaGroupIsEnabled;
        set => RaisePropertyChanged(ref _russiaGroupIsEnabled, value);
    }

    private bool _cisGroupIsEnabled = true;
    public bool CisGroupIsEnabled
    {
        get => _cisGroupIsEnabled;
        set => RaisePropertyChanged(ref _cisGroupIsEnabled, value);
    }

    private bool _americaGroupIsEnabled = true;
    public bool AmericaGroupIsEnabled
    {
        get => _americaGroupIsEnabled;
        set => RaisePropertyChanged(ref _americaGroupIsEnabled, value);
    }

    private bool _asiaGroupIsEnabled = true;
    public bool AsiaGroupIsEnabled
    {
        get => _asiaGroupIsEnabled;
        set => RaisePropertyChanged(ref _asiaGroupIsEnabled, value);
    }

    private bool _europaGroupIsEnabled = true;
    public bool EuropaGroupIsEnabled
    {
        get => _europaGroupIsEnabled;
        set => RaisePropertyChanged(ref _europaGroupIsEnabled, value);
    }

    private CountryGroups _countryGroups;
    /// <summary>
    /// Checkbox backing fields, read by each Is*Group setter to tell whether any other group is
    /// still checked.
    /// </summary>
    private bool _isRussiaGroup;
    private bool _isCisGroup;
    private bool _isAmericaGroup;
    private bool _isAsiaGroup;
    private bool _isEuropaGroup;

    public bool IsRussiaGroup
    {
        get => _isRussiaGroup;
        set
        {
            // Turning a group on ORs its flag into CountryGroups; turning it off clears the flag
            // only while another group is still checked, otherwise the setter returns without
            // raising, so the last checked group cannot be unchecked. Example: with only Russia
            // checked, IsRussiaGroup = false leaves CountryGroups and the field as they were.
            if (value)
            {
                CountryGroups |= CountryGroups.Russia;
            }
            else
            {
                if (!IsCisGroup && !IsAmericaGroup && !IsAsiaGroup && !IsEuropaGroup) return;

                CountryGroups &= ~CountryGroups.Russia;
            }
            
            RaisePropertyChanged(ref _isRussiaGroup, value);
        }
    }

    public bool IsCisGroup
    {
        get => _isCisGroup;
        set
        {
            // Same rule as IsRussiaGroup, checking the other four fields.
            if (value)
            {
                CountryGroups |= CountryGroups.Cis;
            }
            else
            {
                if (!IsRussiaGroup && !IsAmericaGroup && !IsAsiaGroup && !IsEuropaGroup) return;

                CountryGroups &= ~CountryGroups.Cis;
            }
            
            RaisePropertyChanged(ref _isCisGroup, value);
        }
    }

    public bool IsAmericaGroup
    {
        get => _isAmericaGroup;
        set
        {
            if (value)
            {
                CountryGroups |= CountryGroups.America;
            }
            else
            {
                if (!IsRussiaGroup && !IsCisGroup && !IsAsiaGroup && !IsEuropaGroup) return;

                CountryGroups &= ~CountryGroups.America;
            }

            RaisePropertyChanged(ref _isAmericaGroup, value);
        }
    }

    public bool IsAsiaGroup
    {
        get => _isAsiaGroup;
        set
        {
            if (value)
            {
                CountryGroups |= CountryGroups.Asia;
            }
            else
            {
                if (!IsRussiaGroup && !IsCisGroup && !IsAmericaGroup && !IsEuropaGroup) return;
                
                CountryGroups &= ~CountryGroups.Asia;
            }

            RaisePropertyChanged(ref _isAsiaGroup, value);
        }
    }

    public bool IsEuropaGroup
    {
        get => _isEuropaGroup;
        set
        {
            if (value)
            {
                CountryGroups |= CountryGroups.Europa;
            }
            else
            {
                if (!IsRussiaGroup && !IsCisGroup && !IsAmericaGroup && !IsAsiaGroup) return;
                
                CountryGroups &= ~CountryGroups.Europa;
            }

            RaisePropertyChanged(ref _isEuropaGroup, value);
        }
    }

    /// <summary>
    /// Конструктор вью
    /// </summary>
    /// <param name="httpService"></param>
    public AnalyticsModuleAutoPlateCoreViewModel([NotNull] AnalyticServiceHttp httpService) : base(httpService)
    {
    }

    #region обработка событий фигуры

    /// <summary>
    /// Writes the value from GetMinSize into the detector's minimum plate size; SetMaxSize does the
    /// same for the maximum.
    /// </summary>
    protected override void SetMinSize()
    {
        Detector.MinPlateSize = GetMinSize();
    }

    protected override void SetMaxSize()
    {
        Detector.MaxPlateSize = GetMaxSize();
    }
    
    protected override void ShapesOnRemove(object sender, NotifyCollectionChangedEventArgs e)
    {
        base.ShapesOnRemove(sender, e);
        
        // Takes the first removed item of the figure's collection and removes that rule from
        // Shapes as well; OldItems is taken as non-null for a Remove action, and Remove does
        // nothing if the rule is not in Shapes.
        RendaTra.ShapeRule roiShapeRule = (RendaTra.ShapeRule)e.OldItems![0];

        Shapes.Remove(roiShapeRule);
    }

    #endregion

    #region обработка настроек детектора

    /// <summary>
    /// Инициализация области детектирования (ROI) и зоны детектирования
    /// </summary>

    protected override void InitDetectorSettings()
    {
        base.InitDetectorSettings();
        
        // Runs at page initialization and also, through the base size handler, when the image gets
        // a non-zero size while no figure exists.
        AddRoi();
    }
    
    /// <summary>
    /// Добавить ROI
    /// </summary>
    private void AddRoi()
    {
        // An empty ROI is replaced by the rectangle (0,0,1,1), so the shape is never built from an
        // empty rectangle.
        Detector.Roi = Detector.Roi == RectangleF.Empty 
            ? new RectangleF(0, 0, 1, 1) 
            : Detector.Roi;
        
        RectangleF detectorSettingsRoi = Detector.Roi;
        
        // Corners run from (X,Y) across, down and back: for Roi (0.1, 0.2, 0.5, 0.4) they are
        // (0.1,0.2), (0.6,0.2), (0.6,0.6), (0.1,0.6).
        RendaTra.ShapeRule roiShapeRule = new(RoiShapeID, "Зона детектирования", true, true, false,
            [
                new System.Windows.Point(detectorSettingsRoi.X,  detectorSettingsRoi.Y),
                new System.Windows.Point(detectorSettingsRoi.X + detectorSettingsRoi.Width, detectorSettingsRoi.Y),
                new System.Windows.Point(detectorSettingsRoi.X + detectorSettingsRoi.Width, detectorSettingsRoi.Y + detectorSettingsRoi.Height),
                new System.Windows.Point(detectorSettingsRoi.X, detectorSettingsRoi.Y + detectorSettingsRoi.Height)
            ],
            false, 
            int.MaxValue, 
            3, 
            false, 
            null, 
            Colors.MediumSeaGreen,
            "5 2");

        // Adding raises Shapes.CollectionChanged, handled in the base by
        // ShapesOnCollectionChanged.
        Shapes.Add(roiShapeRule);
    }
    
    /// <summary>
    /// Удалить ROI
    /// </summary>
    private void RemoveRoi()
    {
        // The current rectangle is saved into Detector.Roi before the shape is removed, so a later
        // AddRoi rebuilds it where the user left it.
        RendaTra.ShapeRule rule = RoiToDetectorSettings();
        
        Shapes.Remove(rule);
    }
    
    /// <summary>
    /// Обновление детектора
    /// </summary>
    private RendaTra.ShapeRule RoiToDetectorSettings()
    {
        // Lets the figure update its rules before the ROI rule is read.
        _constructorFigure.UpdateRules();

        // First throws InvalidOperationException when shape 2 is not in Shapes, for example when
        // this runs while the ROI is removed for size editing.
        RendaTra.ShapeRule rule = Shapes.First(x => x.ID == RoiShapeID);

        System.Windows.Rect rect = rule.GetRestrictedRect();

        double width = rect.Width;
        double height = rect.Height;
        double x = rect.X;
        double y = rect.Y;
        
        // The restricted rectangle of the rule is narrowed from double to float and stored as
        // Detector.Roi; the rule itself is returned for RemoveRoi.
        Detector.Roi = new RectangleF
        {
            Height = (float)height,
            Width = (float)width,
            X = (float)x,
            Y = (float)y
        };

        return rule;
    }
    
    /// <summary>
    /// Сохранение параметров
    /// </summary>
    protected override void InternalApply()
    {
        // Nothing to save before OnParameterInitialized has built the figure or after Cancel has
        // cleared it.
        if (_constructorFigure is null) return;
        
        _constructorFigure.UpdateRules();
        
        // Shapes is switched to the figure's own collection first, so RoiToDetectorSettings
        // searches the figure's current shapes.
        Shapes = _constructorFigure.Shapes;
        
        RoiToDetectorSettings();
    }

    #endregion


    #region Обработка событий компонентов

    /// <summary>
    /// Инициализация страницы
    /// </summary>
    protected override void OnParameterInitialized()
    {
        // The base unpacks Parameter, wires saving and sizing and builds the figure; ChannelInfo
        // is then taken again from the same tuple, which must be (ChannelInfo,
        // ISaveSettingsProvider, ImageSize) or the cast throws.
        base.OnParameterInitialized();

        (ChannelInfo, _, _) =
            ((ChannelInfo channelInfo, ISaveSettingsProvider ssp, ImageSize imageSize))Parameter;
        
        CountryGroups = Detector.CountryGroups;
        
        // Passes the stored min and max plate sizes on before any shape is built.
        OnParameterObjectInitialized(Detector.MinPlateSize, Detector.MaxPlateSize);
        Mode = Detector.Mode;
        MinEventsPeriod = Detector.MinEventsPeriod;
        
        // Groups are set in the order Russia, America, Europa, Cis, Asia; since each setter checks
        // the other fields, an unset group met before any checked one returns early and its field
        // simply stays false.
        IsRussiaGroup = CountryGroups.HasFlag(CountryGroups.Russia);
        if (!IsRussiaGroup)
        {
            // Russia alone is switched on automatically when the license has RussiaGroupOption
            // above zero; example: stored groups Asia only and option value 1 give CountryGroups
            // Asia|Russia, which is written to the detector.
            RussiaGroupIsEnabled = Model.Data.ActiveServer.Data.LicenseInfo.AvailableOptions.TryGetValue(AnalyticsDetectorOption.RussiaGroupOption, out int active) 
                                   && active > 0;

            if (RussiaGroupIsEnabled) IsRussiaGroup = true;
            
        }

        IsAmericaGroup = CountryGroups.HasFlag(CountryGroups.America);
        // For the remaining groups the license only decides whether the checkbox is enabled; the
        // group itself stays off.
        if(!IsAmericaGroup)
            AmericaGroupIsEnabled = Model.Data.ActiveServer.Data.LicenseInfo.AvailableOptions.TryGetValue(AnalyticsDetectorOption.AmericaGroupOption, out int americaActive) 
                                && americaActive > 0;

        IsEuropaGroup = CountryGroups.HasFlag(CountryGroups.Europa);
        if (!IsEuropaGroup)
            EuropaGroupIsEnabled = Model.Data.ActiveServer.Data.LicenseInfo.AvailableOptions.TryGetValue(AnalyticsDetectorOption.EuropeGroupOption, out int europaActive)
                                              && europaActive > 0;

        IsCisGroup = CountryGroups.HasFlag(CountryGroups.Cis);
        if (!IsCisGroup)
            CisGroupIsEnabled = Model.Data.ActiveServer.Data.LicenseInfo.AvailableOptions.TryGetValue(AnalyticsDetectorOption.CisGroupOption, out int cisActive) 
                                && cisActive > 0;

        IsAsiaGroup = CountryGroups.HasFlag(CountryGroups.Asia);
        if(!IsAsiaGroup)
            AsiaGroupIsEnabled = Model.Data.ActiveServer.Data.LicenseInfo.AvailableOptions.TryGetValue(AnalyticsDetectorOption.AsiaGroupOption, out int asiaActive) 
                                && asiaActive > 0;

        // Runs last, so the ROI is built after all detector values have been read.
        InitDetectorSettings();
    }
    
    /// <summary>
    /// Обработка событий изменения свойств
    /// </summary>
    /// <param name="propertyName"></param>
    protected override void OnPropertyChanged(string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        
        // Runs after the base handling, which already covers Sensitivity.
        switch (propertyName)
        {
            case nameof(Mode):
                Detector.Mode = Mode;
                break;
            case nameof(MinEventsPeriod):
                Detector.MinEventsPeriod = MinEventsPeriod;
                break;
            case nameof(CountryGroups):
                Detector.CountryGroups = CountryGroups;
                break;
            case nameof(IsEditMaxObjectSizeMode):
            case nameof(IsEditMinObjectSizeMode):
                // Either size-edit mode on takes the ROI shape off; both off rebuild it from
                // Detector.Roi.
                if (IsEditMaxObjectSizeMode || IsEditMinObjectSizeMode)
                    RemoveRoi();
                else
                    AddRoi();

                break;
        }
    }

    #endregion
}
