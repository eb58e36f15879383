/*
 * Edits the wagon-plate detector's settings for a channel and keeps its region of interest in sync
 * with an editable rectangle shape. On initialization the stored rectangle becomes a shape (ID 2)
 * in Shapes. Apply, and entering either object-size edit mode, copy the shape's bounds back into
 * the detector. Size edit mode removes the shape and leaving it re-adds the shape, so the
 * rectangle is never shown while sizes are edited.
 */
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using TelreRex.Analytics.SDK.Http;
using TelreRex.Analytics.SDK;
using System.Windows;
using ConfigGUI.View.EditChannelModules.Module;
using Point = System.Windows.Point;
using Colors = System.Windows.Media.Colors;

namespace ConfigGUI.ViewModel.EditChannelModules.Module;

public sealed class AnalyticsModuleWagonPlateCoreViewModel
    : ObjectedAnalyticsModuleBase<AnalyticsModuleWagonPlateCoreView>
{
    private const int RoiShapeID = 2;

    /// <summary>
    /// Throws if the channel has no WagonPlateCore detector entry.
    /// </summary>
    public override WagonPlateCoreDetectorSettings Detector =>
        (WagonPlateCoreDetectorSettings)ChannelInfo
            .AnalyticsChannel.Analytics.Detectors.First(d =>
                d.Key == AnalyticsDetectorType.WagonPlateCore).Value;

    public AnalyticsModuleWagonPlateCoreViewModel(AnalyticServiceHttp httpService) : base(
        httpService)
    {
    }

    protected override void ShapesOnRemove(object sender,
        NotifyCollectionChangedEventArgs e)
    {
        base.ShapesOnRemove(sender, e);
        // Uses only the first removed item and removes it from Shapes again after the base
        // handling.
        var oldShape = (RendaTra.ShapeRule)e.OldItems![0]!;
        Shapes.Remove(oldShape!);
    }

    protected override void SetMaxSize() => Detector.MaxPlateSize = GetMaxSize();

    protected override void SetMinSize() => Detector.MinPlateSize = GetMinSize();

    private RendaTra.ShapeRule RoiToDetectorSettings()
    {
        // Refreshes the rules first so the shape reflects the user's latest edits before its
        // bounds are read.
        _constructorFigure.UpdateRules();
        // Throws if the rectangle is absent, so callers must make sure it is present.
        var roi = Shapes.First(x => x.ID == RoiShapeID);
        var roiBounds = roi.GetRestrictedRect();
        var width = roiBounds.Width;
        var height = roiBounds.Height;
        var x = roiBounds.X;
        var y = roiBounds.Y;
        Detector.Roi = new RectangleF { Height = (float)height, Width = (float)width, X = (float)x, Y = (float)y };
        return roi;
    }

    protected override void InternalApply()
    {
        // The rectangle is missing while a size edit mode is active, so Apply then leaves the
        // stored region unchanged.
        if (Shapes.Any(x => x.ID == RoiShapeID))
            RoiToDetectorSettings();
    }

    protected override void OnParameterInitialized()
    {
        base.OnParameterInitialized();
        OnParameterObjectInitialized(Detector.MinPlateSize, Detector.MaxPlateSize);
        InitDetectorSettings();
    }

    protected override void InitDetectorSettings()
    {
        base.InitDetectorSettings();
        AddRoi();
    }

    protected override void OnPropertyChanged(string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        switch (propertyName)
        {
            case nameof(IsEditMaxObjectSizeMode):
            case nameof(IsEditMinObjectSizeMode):
                if (IsEditMaxObjectSizeMode || IsEditMinObjectSizeMode)
                    RemoveRoi();
                else
                    AddRoi();
                break;
        }
    }

    private void AddRoi()
    {
        // An empty region becomes (0, 0, 1, 1).
        Detector.Roi = Detector.Roi == RectangleF.Empty
            ? new RectangleF(0, 0, 1f, 1f)
            : Detector.Roi;
        var boundingBox = Detector.Roi;
        // Corners go top-left, top-right, bottom-right, bottom-left; region (0.1, 0.2, 0.5, 0.3)
        // gives (0.1,0.2), (0.6,0.2), (0.6,0.5), (0.1,0.5).
        var shape =
            new RendaTra.ShapeRule(RoiShapeID, "Зона детектирования", true, true, false,
                new Point[]
                {
                    new Point(boundingBox.X, boundingBox.Y),
                    new Point(boundingBox.X + boundingBox.Width, boundingBox.Y),
                    new Point(boundingBox.X + boundingBox.Width,
                        boundingBox.Y + boundingBox.Height),
                    new Point(boundingBox.X, boundingBox.Y + boundingBox.Height)
                }, false,
                int.MaxValue, 3, false, null, Colors.MediumSeaGreen, "5 2");
        Shapes.Add(shape);
    }

    private void RemoveRoi()
    {
        // Saves the edited bounds before removal, so AddRoi later restores the same rectangle.
        var shape = RoiToDetectorSettings();
        Shapes.Remove(shape);
    }
}
