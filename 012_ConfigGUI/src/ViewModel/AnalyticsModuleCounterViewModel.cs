/*
 * View model for the counter detector, binding its sensitivity, object classes, counting line and
 * average object size to the editor. OnParameterInitialized reads these values from the channel's
 * Counter detector and turns the stored counter line into an editable shape through
 * InitDetectorSettings. Apply converts the shapes back to polylines and stores the first one as
 * the detector's CounterLine. Editing the average size is a temporary mode. Edit appends a centred
 * rectangle to Shapes and disables saving, Apply copies the rectangle's size into the detector,
 * and Cancel removes the rectangle and re-enables saving.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ConfigGUI.Model;
using ConfigGUI.Utils;
using ConfigGUI.View.EditChannelModules.Module;
using ConfigGUI.ViewModel.EditChannelModules.Module;
using Config.GUI.Helpers.Wpf;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel;

public sealed class AnalyticsModuleCounterViewModel : AnalyticsModuleBase<AnalyticsModuleCounter>
{
    /// <summary>
    /// With a limit of one, IsMaxLineCount turns true once Shapes holds a single shape, which
    /// includes the temporary size rectangle.
    /// </summary>
    private int _maxLineCount = 1;
    
    private ObservableCollection<ObjectClassType> _availableClasses;
    private bool _isMaxLineCount;
    private bool _isEditAverageManSizeMode;
    private double _averageManSizeWidth;
    private double _averageManSizeHeight;
    private bool _isNeuroTrackingEnabled;
    private ObjectClassType _classes;
    private List<Polyline> _detectorLines;
    
    /// <summary>
    /// First throws InvalidOperationException if the channel has no Counter detector entry, and the
    /// cast assumes that entry is a CounterDetectorSettings.
    /// </summary>
    public override CounterDetectorSettings Detector => 
        (CounterDetectorSettings) ChannelInfo.AnalyticsChannel.Analytics.Detectors.First(d => d.Key == AnalyticsDetectorType.Counter).Value;

    public ObservableCollection<ObjectClassType> AvailableClasses
    {
        get => _availableClasses;
        set => RaisePropertyChanged(ref _availableClasses, value);
    }
    
    public bool IsMaxLineCount
    {
        get => _isMaxLineCount;
        set => RaisePropertyChanged(ref _isMaxLineCount, value);
    }
    
    public bool IsEditAverageManSizeMode
    {
        get => _isEditAverageManSizeMode;
        set => RaisePropertyChanged(ref _isEditAverageManSizeMode, value);
    }
    
    public double AverageManSizeWidth
    {
        get => _averageManSizeWidth;
        set => RaisePropertyChanged(ref _averageManSizeWidth, value);
    }
    
    public double AverageManSizeHeight
    {
        get => _averageManSizeHeight;
        set => RaisePropertyChanged(ref _averageManSizeHeight, value);
    }

    public bool IsNeuroTrackingEnabled
    {
        get => _isNeuroTrackingEnabled;
        set => RaisePropertyChanged(ref _isNeuroTrackingEnabled, value);
    }

    public ObjectClassType Classes
    {
        get => _classes;
        set => RaisePropertyChanged(ref _classes, value);
    }
    
    public ICommand EditAverageManSizeCommand { get; }
    public ICommand CancelEditAverageManSizeCommand { get; }
    public ICommand ApplyEditAverageManSizeCommand { get; }

    public AnalyticsModuleCounterViewModel(AnalyticServiceHttp httpService) : base(httpService)
    {
        EditAverageManSizeCommand = new CommandHandler(EditAverageManSize);
        CancelEditAverageManSizeCommand = new CommandHandler(CancelEditAverageManSize);
        ApplyEditAverageManSizeCommand = new CommandHandler(ApplyEditAverageManSize);
    }

    private void CancelEditAverageManSize()
    {
        IsEditAverageManSizeMode = false;
        SaveSettingsProvider.IsSaveBtnEnabled = true;
        // The last item is the size rectangle added by EditAverageManSize, sitting after any
        // counting line.
        Shapes.RemoveAt(Shapes.Count - 1);
    }
    
    private void ApplyEditAverageManSize()
    {
        _constructorFigure.UpdateRules();

        // The size is read from the last shape, which is the rectangle appended by
        // EditAverageManSize.
        var rule = Shapes[Shapes.Count - 1];
        
        AverageManSizeWidth = rule.GetRestrictedWidth();
        AverageManSizeHeight = rule.GetRestrictedHeight();

        Detector.AverageObjectSize = GeometryHelper.ToAnalyticsSize(AverageManSizeWidth, AverageManSizeHeight);
        // Reusing Cancel ends the mode, re-enables saving and removes the rectangle, so it is
        // never kept as a counting line.
        CancelEditAverageManSize();
    }
    
    private void EditAverageManSize()
    {
        IsEditAverageManSizeMode = true;
        SaveSettingsProvider.IsSaveBtnEnabled = false;

        // With no stored size, both sides default to 0.1 so the rectangle is visible.
        if (DoubleUtil.IsZero(AverageManSizeWidth) && DoubleUtil.IsZero(AverageManSizeHeight))
        {
            AverageManSizeWidth = 0.1;
            AverageManSizeHeight = 0.1;
        }
        
        // Centres the rectangle in a unit frame. For example, a width of 0.1 gives left = (1 -
        // 0.1) / 2 = 0.45, so the rectangle spans 0.45 to 0.55.
        var left = (1 - AverageManSizeWidth) / 2;
        var top = (1 - AverageManSizeHeight) / 2;

        var rule = new RendaTra.ShapeRule(
            1,
            "Средний размер объекта",
            true,
            true,
            false,
            new[]
            {
                new Point(left, top),
                new Point(left + AverageManSizeWidth, top),
                new Point(left + AverageManSizeWidth, top + AverageManSizeHeight),
                new Point(left, top + AverageManSizeHeight)
            },
            false,
            int.MaxValue,
            3,
            false,
            null,
            null,
            "5 2"
        );

        Shapes.Add(rule);
    }

    /// <summary>
    /// Recomputed after every change to Shapes, so adding or removing any shape updates the limit
    /// flag.
    /// </summary>
    protected override void ShapesOnCollectionChanged(object a, NotifyCollectionChangedEventArgs __) => IsMaxLineCount = Shapes.Count >= _maxLineCount;

    protected override void Apply()
    {
        base.Apply();

        if (_constructorFigure is not null)
        {
            // Each shape becomes one polyline, with its points converted to analytics coordinates.
            _detectorLines = Shapes
                .Select(s => new Polyline
                {
                    Points = [.. s.Points.Select(GeometryHelper.ToAnalyticsPoint)]
                })
                .ToList();

            // Only the first polyline is stored, and First throws if Shapes is empty at this
            // point.
            Detector.CounterLine = _detectorLines.ToList().First();
        }
    }

    protected override void OnParameterInitialized()
    {
        base.OnParameterInitialized();
        IsNeuroTrackingEnabled = ChannelInfo.AnalyticsChannel.Analytics.Analyse.NeuroTracking;
        // When neuro tracking is off, the selection is shown as Unclassified instead of the
        // detector's stored classes.
        Classes = IsNeuroTrackingEnabled ? Detector.Classes : ObjectClassType.Unclassified;
        // This must come before InitDetectorSettings, which builds shapes from _detectorLines.
        _detectorLines = [Detector.CounterLine];
        InitDetectorSettings();
        AverageManSizeWidth = Detector.AverageObjectSize.Width;
        AverageManSizeHeight = Detector.AverageObjectSize.Height;
        AvailableClasses = new ObservableCollection<ObjectClassType>(KnowObjectClassType.KnowObjectClassTypes);
    }

    protected override void OnPropertyChanged(string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        
        // Only Sensitivity and Classes are written through to the detector here. The other
        // settings are written by Apply or ApplyEditAverageManSize.
        switch (propertyName)
        {
            case nameof(Sensitivity):
                Detector.Sensitivity = Sensitivity;
                break;
            case nameof(Classes):
                Detector.Classes = Classes;
                break;
        }
    }

    protected override void ShapesOnRemove(object sender, NotifyCollectionChangedEventArgs e)
    {
        base.ShapesOnRemove(sender, e);
        // Only the first removed item is handled, and it is also removed from Shapes.
        var shapeRule = (RendaTra.ShapeRule)e.OldItems[0];
        Shapes.Remove(shapeRule);
    }
    
    protected override void InitDetectorSettings()
    {
        // Shapes are numbered from zero in the order of _detectorLines, so a single counter line
        // gets index 0.
        var index = 0;
        foreach (var shapeRule in _detectorLines)
        {
            var points = new System.Collections.Generic.List<Point>();
            foreach (var point in shapeRule.Points)
            {
                var x = point.X;
                var y = point.Y;
                
                // Copies each stored point into a WPF Point as doubles. No coordinate conversion
                // is applied on this path.
                points.Add(new Point((double)x, (double)y));
            }

            var rule = new RendaTra.ShapeRule(
                index,
                "Линия с направлением входа",
                false,
                false,
                false,
                points.ToArray(),
                true,
                8,
                3,
                false,
                null,
                null,
                "5 2"
            );
            
            Shapes.Add(rule);
            index++;
        }
    }
    
    public override void Dispose()
    {
        try
        {
            // Closing during an edit removes the temporary rectangle and restores the save button.
            // Any exception is swallowed so that base.Dispose still runs.
            if (IsEditAverageManSizeMode) CancelEditAverageManSize();
        }
        catch (Exception) { }
        
        base.Dispose();
    }
}
