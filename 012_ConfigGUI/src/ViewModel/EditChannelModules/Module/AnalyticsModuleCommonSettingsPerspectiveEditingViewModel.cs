/*
 * Edits a camera perspective as a four-point shape on a ConstructorFigure editor. The constructor
 * seeds Perspective, or a default quadrilateral when none is given, turns its four points into one
 * ShapeRule in Shapes, and shows the figure in the shared plugin container. When the figure loads,
 * Shapes is bound two-way to the figure's Shapes property, and removals from the figure are
 * mirrored back. ApplyHandler reads the first shape's points back into Perspective and passes it
 * to the save callback. Dispose detaches the binding and handlers and clears Shapes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using JetBrains.Annotations;
using TelreRex.Analytics.SDK;
using RendaTra;
using ConfigGUI.Model;

namespace ConfigGUI.ViewModel.EditChannelModules.Module;

public sealed class AnalyticsModuleCommonSettingsPerspectiveEditingViewModel : AnalyticsModuleCommonSettingsEditingBaseViewModel
{
    /// <summary>
    /// Invoked at the end of ApplyHandler with the perspective after its points are updated.
    /// </summary>
    private readonly Action<CameraPerspective> _onSave;

    private ConstructorFigure? _constructorFigure;
    private CameraPerspective? _perspective;
    public CameraPerspective? Perspective
    {
        get => _perspective;
        private set => RaisePropertyChanged(ref _perspective, value);
    }

    public ObservableCollection<ShapeRule> Shapes { get; set; } = [];

    public AnalyticsModuleCommonSettingsPerspectiveEditingViewModel(
        [CanBeNull] CameraPerspective cameraPerspective,
        ImageSize imageSize,
        ISaveSettingsProvider saveSettingsProvider,
        Action onClose, Action<CameraPerspective> onSave)
        : base(imageSize, saveSettingsProvider, onClose)
    {
        _onSave = onSave;
        // With no perspective passed in, the default is a 1.0 by 1.0 frame whose points form a
        // square spanning 0.4 to 0.6 on each axis, in the order P0 (0.4, 0.6), P1 (0.6, 0.6), P2
        // (0.6, 0.4), P3 (0.4, 0.4).
        Perspective = cameraPerspective ?? new()
        {
            Height = 1.0f,
            Width = 1.0f,
            P0 = new(0.4f, 0.6f),
            P1 = new(0.6f, 0.6f),
            P2 = new(0.6f, 0.4f),
            P3 = new(0.4f, 0.4f)
        };

        // Each dimension falls back to 256 when the image size is zero or negative, so the editor
        // has a usable size before the real size is known.
        _constructorFigure = new ConstructorFigure
        {
            Width = ImageSize.Width > 0 ? ImageSize.Width : 256,
            Height = ImageSize.Height > 0 ? ImageSize.Height : 256,
            IsEnablePointTooltip = true
        };
        _constructorFigure.Loaded += ConstructorFigureOnLoaded;

        // Shapes is still the empty initial collection here, so in practice the id comes out as 0.
        int id = Shapes.Count != 0 ? Shapes.Last().ID + 1 : 0;
        List<PointF> points =
        [
            Perspective.P0,
            Perspective.P1,
            Perspective.P2,
            Perspective.P3,
        ];
        // The PointF corners become WPF points in P0 to P3 order, and ApplyHandler relies on that
        // order when it reads them back by index.
        IEnumerable<System.Windows.Point> analyticsPoints = points.Select(pointF => new System.Windows.Point(pointF.X, pointF.Y));
        Shapes.Add(new(id, "Перспектива", true, false, false, analyticsPoints.ToArray(),
            false, 4, 4, true, null, null, "5 2"));
        AnalyticsModuleCommonViewModel.PluginContainer.Content = _constructorFigure;
    }

    protected override void ImageSizeOnSizeChanged(object sender, EventArgs eventArgs)
    {
        base.ImageSizeOnSizeChanged(sender, eventArgs);
        // Skips resizing while the image size is empty, or once Dispose has set the figure to
        // null.
        if (IsImageSizeEmpty || _constructorFigure == null)
            return;
        
        _constructorFigure.Width = ImageSize.Width;
        _constructorFigure.Height = ImageSize.Height;
    }

    private void ConstructorFigureOnLoaded(object sender, RoutedEventArgs e)
    {
        // Built on Loaded, so the figure's Shapes is already bound to this collection when the
        // handler below subscribes to it.
        Binding binding = new Binding
        {
            Mode = BindingMode.TwoWay,
            Source = this,
            Path = new System.Windows.PropertyPath(nameof(Shapes)),
            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
        };
        BindingOperations.SetBinding(_constructorFigure, ConstructorFigure.ShapesProperty, binding);
        _constructorFigure!.Shapes.CollectionChanged += ShapesOnCollectionChanged2;
    }

    private void ShapesOnCollectionChanged2(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                break;
            case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                // Only the first removed item is used, and it is removed from this view model's
                // Shapes.
                Shapes.Remove((ShapeRule)e.OldItems![0]!);
                break;
            case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                break;
            case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                break;
            case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    protected override void ApplyHandler()
    {
        // UpdateRules runs first so that the points read next come from the figure after its rules
        // are refreshed.
        _constructorFigure.UpdateRules();
        // Only the first shape is read, which is the perspective shape added in the constructor.
        // Its points map to P0 to P3 by position, so it must hold at least four points.
        var points = _constructorFigure
            .Shapes[0]
            .Points
            .Select(GeometryHelper.ToAnalyticsPoint)
            .ToList();

        if (Perspective != null)
        {
            Perspective.P0 = points[0];
            Perspective.P1 = points[1];
            Perspective.P2 = points[2];
            Perspective.P3 = points[3];
        }

        // The callback receives the same Perspective instance that was edited in place above.
        _onSave.Invoke(Perspective);
    }

    public override void Dispose()
    {
        // Teardown follows setup in order: the binding, the Loaded handler, then the collection
        // handler if the figure has a Shapes collection. Nulling the figure makes later size
        // changes return early.
        if (_constructorFigure != null)
        {
            BindingOperations.ClearAllBindings(_constructorFigure);
            _constructorFigure.Loaded -= ConstructorFigureOnLoaded;
            if (_constructorFigure.Shapes != null)
                _constructorFigure.Shapes.CollectionChanged -= ShapesOnCollectionChanged2;

            _constructorFigure = null;
        }
        Shapes.Clear();
        base.Dispose();
    }
}
