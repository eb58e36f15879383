/*
 * Edits a channel's RcCounter detector: sensitivity, one counter line drawn in the shared figure,
 * object sizes through the base class, and the analysed region through a separate mask editor. On
 * init the detector's counter line becomes an editable shape. InternalApply turns the drawn shapes
 * back into polylines and stores a new settings object in the channel, carrying over the other
 * fields. While the region editor is open it has its own view model, which is disposed on close,
 * and the figure is put back into the plugin container.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using Config.GUI.Helpers.Wpf;
using ConfigGUI.Model;
using ConfigGUI.View.EditChannelModules.Module;
using ConfigGUI.ViewModel.EditChannelModules;
using ChannelInfo = ConfigGUI.ViewModel.EditChannelModules.ChannelInfo;
using ConfigGUI.ViewModel.EditChannelModules.Module;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using RendaTra;
using static ConfigGUI.GeometryHelper;

namespace ConfigGUI.ViewModel;

public sealed class AnalyticsModuleRcCounterViewModel : ObjectedAnalyticsModuleBase<AnalyticsModuleRcCounter>
{
    /// <summary>
    /// Looks up the entry on every access; First throws if the channel has no RcCounter entry.
    /// </summary>
    public override RcCounterDetectorSettings Detector => ChannelInfo.AnalyticsChannel.Analytics.Detectors
            .First(d => d.Key == AnalyticsDetectorType.RcCounter) is var d
        ? (RcCounterDetectorSettings)d.Value
        : null;

    public ObservableCollection<ObjectClassType> AvailableClasses
    {
        get => _availableClasses;
        private set => RaisePropertyChanged(ref _availableClasses, value);
    }
    public bool IsMaxLineCount
    {
        get => _isMaxLineCount;
        set => RaisePropertyChanged(ref _isMaxLineCount, value);
    }

    public AnalyzeAreaEditorViewModel AnalyzeAreaEditorViewModel
    {
        get => _analyzeAreaEditorViewModel;
        set => RaisePropertyChanged(ref _analyzeAreaEditorViewModel, value);
    }
    public CommandHandler EditAnalyzeAreaCommand { get; }

    private ObservableCollection<ObjectClassType> _availableClasses;
    private readonly int _maxLineCount = 1;
    private bool _isMaxLineCount;
    private List<Polyline> _detectorLines;
    private AnalyzeAreaEditorViewModel _analyzeAreaEditorViewModel;

    public AnalyticsModuleRcCounterViewModel(AnalyticServiceHttp httpService) : base(httpService)
    {
        // Disabled while a size edit is open; OnPropertyChanged refreshes it when either mode
        // changes.
        EditAnalyzeAreaCommand =
            new CommandHandler(EditAnalyzeAreaHandler,
                () => !IsEditMinObjectSizeMode && !IsEditMaxObjectSizeMode);
    }

    protected override void SetMinSize() => Detector.MinSize = GetMinSize();

    protected override void SetMaxSize() => Detector.MaxSize = GetMaxSize();

    /// <summary>
    /// IsMaxLineCount becomes true as soon as Shapes holds _maxLineCount (1) or more shapes.
    /// </summary>
    protected override void ShapesOnCollectionChanged(object a, NotifyCollectionChangedEventArgs __)
    => IsMaxLineCount = Shapes.Count >= _maxLineCount;

    /// <inheritdoc />
    protected override void OnParameterInitialized()
    {
        base.OnParameterInitialized();

        // Starts from the detector's single counter line, which InitDetectorSettings turns into a
        // shape.
        _detectorLines = [Detector.CounterLine];

        OnParameterObjectInitialized(Detector.MinSize, Detector.MaxSize);
        InitDetectorSettings();

        AvailableClasses = new ObservableCollection<ObjectClassType>(KnowObjectClassType.ObjectClassTypesForArm);
    }

    protected override void OnPropertyChanged(string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        switch (propertyName)
        {
            case nameof(Sensitivity):
                Detector.Sensitivity = Sensitivity;
                break;

            case nameof(IsEditMinObjectSizeMode):
                EditAnalyzeAreaCommand.RaiseCanExecuteChanged();
                break;

            case nameof(IsEditMaxObjectSizeMode):
                EditAnalyzeAreaCommand.RaiseCanExecuteChanged();
                break;
        }
    }

    protected override void ShapesOnRemove(object sender, NotifyCollectionChangedEventArgs e)
        => Shapes.Remove((ShapeRule)e.OldItems[0]);

    protected override void InternalApply()
    {
        // Does nothing before the figure exists; otherwise each shape's points become one
        // polyline.
        if (_constructorFigure == null) return;
        _detectorLines = Shapes.Select(s => new Polyline
        {
            Points = [.. s.Points.Select(p => p.ToAnalyticsPoint())]
        }).ToList();

        // Only the first shape becomes the counter line; First throws if no shape was drawn. The
        // line is set only when the settings are made, so a new copy goes into the channel.
        var d = Detector;
        ChannelInfo.AnalyticsChannel.Analytics.Detectors[AnalyticsDetectorType.RcCounter] = new RcCounterDetectorSettings
        {
            Engine = d.Engine, Sensitivity = d.Sensitivity, CounterLine = _detectorLines.ToList().First(),
            Classes = d.Classes, Roi = d.Roi, MinSize = d.MinSize, MaxSize = d.MaxSize
        };
    }

    /// <summary>
    /// Turns each stored polyline into a ShapeRule with IDs 0, 1, … in order, copying the float
    /// coordinates into WPF points.
    /// </summary>
    protected override void InitDetectorSettings()
    {
        int id = 0;
        foreach (Polyline line in _detectorLines)
        {
            List<System.Windows.Point> points = [];
            foreach (var p in line.Points)
            {
                float x = p.X;
                float y = p.Y;
                points.Add(new(x, y));
            }

            ShapeRule shapeRule = new(id, "Линия с направлением входа", false, false, false, points.ToArray(), true, 8, 3);

            Shapes.Add(shapeRule);
            id++;
        }
    }

    /// <summary>
    /// Opens the mask editor on the detector's current Roi. Its apply callback stores the new mask
    /// as Roi and closes the editor; the other callback only closes it.
    /// </summary>
    private void EditAnalyzeAreaHandler()
    {
        AnalyzeAreaEditorViewModel = new AnalyzeAreaEditorViewModel(
            Utils.MaskUtils.GetMask(Detector.Roi),
            false,
            ImageSize,
            SaveSettingsProvider,
            CloseAnalyzeAreaEditor,
            processMask =>
            {
                Detector.Roi = Utils.MaskUtils.Create(processMask);
                CloseAnalyzeAreaEditor();
            });
    }

    /// <summary>
    /// Disposes the editor only if one is open, but always puts the figure back into the plugin
    /// container.
    /// </summary>
    private void CloseAnalyzeAreaEditor()
    {
       if (AnalyzeAreaEditorViewModel != null)
        {
            AnalyzeAreaEditorViewModel.Dispose();
            AnalyzeAreaEditorViewModel = null;
        }

       AnalyticsModuleCommonViewModel.PluginContainer.Content = _constructorFigure;
    }

    /// <summary>
    /// Runs the base cleanup first, then disposes any open region editor.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        CloseAnalyzeAreaEditor();
    }
}
