/*
 * Adds minimum and maximum object-size editing to an analytics module view model. Entering an edit
 * mode draws a dashed rectangle centred in a unit frame, and the user adjusts it. Apply reads the
 * shape's restricted size back, passes it through the subclass's SetMinSize/SetMaxSize and, unless
 * a subclass turns validation off, clamps the minimum so it does not exceed the maximum. Only one
 * edit can start at a time, the save button stays disabled while editing, and shapes are found
 * again by the fixed IDs 100 and 101.
 */
using System;
using System.Windows;
using TelreRex.Analytics.SDK.Http;
using RendaTra;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Config.GUI.Helpers.Wpf;
using ConfigGUI.Model;
using ConfigGUI.Utils;
using TelreRex.Analytics.SDK;
using RectangleF = System.Drawing.RectangleF;
using SizeF = System.Drawing.SizeF;

namespace ConfigGUI.ViewModel.EditChannelModules.Module;

public abstract class ObjectedAnalyticsModuleBase<TView> : AnalyticsModuleBase<TView> where TView : UserControl
{
    /// <summary>
    /// These are the edited minimum and maximum sizes. The centring math treats 1.0 as the full
    /// frame width or height.
    /// </summary>
    public double MinObjSizeWidth
    {
        get => _minObjSizeWidth;
        set => RaisePropertyChanged(ref _minObjSizeWidth, value);
    }

    public double MinObjSizeHeight
    {
        get => _minObjSizeHeight;
        set => RaisePropertyChanged(ref _minObjSizeHeight, value);
    }

    public double MaxObjSizeWidth
    {
        get => _maxObjSizeWidth;
        set => RaisePropertyChanged(ref _maxObjSizeWidth, value);
    }

    public double MaxObjSizeHeight
    {
        get => _maxObjSizeHeight;
        set => RaisePropertyChanged(ref _maxObjSizeHeight, value);
    }

    /// <summary>
    /// Setting either edit mode also calls RaiseCanEditSize. OnPropertyChanged then re-queries the
    /// opposite Edit command, so starting one edit disables the other.
    /// </summary>
    public bool IsEditMinObjectSizeMode
    {
        get => _isEditMinObjectSizeMode;
        set
        {
            RaisePropertyChanged(ref _isEditMinObjectSizeMode, value);
            RaiseCanEditSize();
        }
    }

    public bool IsEditMaxObjectSizeMode
    {
        get => _isEditMaxObjectSizeMode;
        set
        {
            RaisePropertyChanged(ref _isEditMaxObjectSizeMode, value);
            RaiseCanEditSize();
        }
    }

    /// <summary>
    /// True only while a cancel removes the size shape and calls CancelSizeEdit. It is reset to
    /// false before the edit mode is cleared.
    /// </summary>
    public bool IsCancelObjectSizeMode
    {
        get => _isCancelObjectSizeMode;
        set => RaisePropertyChanged(ref _isCancelObjectSizeMode, value);
    }

    /// <summary>
    /// Subclasses return false to skip clamping the minimum size to the maximum when a size is
    /// applied.
    /// </summary>
    protected virtual bool ShouldValidateSize => true;

    protected override void OnPropertyChanged(string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);
        if (propertyName == nameof(IsEditMinObjectSizeMode)) EditMaxObjectSizeCommand.RaiseCanExecuteChanged();
        if (propertyName == nameof(IsEditMaxObjectSizeMode)) EditMinObjectSizeCommand.RaiseCanExecuteChanged();
    }

    public CommandHandler EditMaxObjectSizeCommand { get; }
    public CommandHandler EditMinObjectSizeCommand { get; }
    public CommandHandler CancelEditMinObjectSizeCommand { get; }
    public CommandHandler ApplyEditMinObjectSizeCommand { get; }
    public CommandHandler CancelEditMaxObjectSizeCommand { get; }
    public CommandHandler ApplyEditMaxObjectSizeCommand { get; }
    protected abstract void SetMinSize();
    protected abstract void SetMaxSize();

    /// <summary>
    /// Fixed shape IDs used to find the size rectangle in the figure again when applying or
    /// cancelling.
    /// </summary>
    private const int MinShapeID = 100;
    private const int MaxShapeID = 101;
    private double _minObjSizeWidth;
    private double _minObjSizeHeight;
    private double _maxObjSizeWidth;
    private double _maxObjSizeHeight;
    private bool _isEditMinObjectSizeMode;
    private bool _isEditMaxObjectSizeMode;
    private bool _isCancelObjectSizeMode;

    protected ObjectedAnalyticsModuleBase(AnalyticServiceHttp httpService) : base(httpService)
    {
        // Both Edit commands are enabled only while neither edit mode is active.
        EditMaxObjectSizeCommand =
            new CommandHandler(EditMaxObjectSize, () => !IsEditMinObjectSizeMode && !IsEditMaxObjectSizeMode);
        EditMinObjectSizeCommand =
            new CommandHandler(EditMinObjectSize, () => !IsEditMinObjectSizeMode && !IsEditMaxObjectSizeMode);
        CancelEditMinObjectSizeCommand = new CommandHandler(CancelEditMinObjectSize);
        CancelEditMaxObjectSizeCommand = new CommandHandler(CancelEditMaxObjectSize);
        ApplyEditMinObjectSizeCommand = new CommandHandler(ApplyEditMinObjectSize);
        ApplyEditMaxObjectSizeCommand = new CommandHandler(ApplyEditMaxObjectSize);
    }

    /// <summary>
    /// Starts editing the minimum size. A zero width and height are replaced by 0.1, and the
    /// rectangle is centred: a width of 0.1 gives left (1.0 - 0.1) / 2 = 0.45 and a right edge of
    /// 0.55.
    /// </summary>
    private void EditMinObjectSize()
    {
        IsEditMinObjectSizeMode = true;
        SaveSettingsProvider.IsSaveBtnEnabled = false;
        if (DoubleUtil.IsZero(MinObjSizeWidth) && DoubleUtil.IsZero(MinObjSizeHeight))
        {
            MinObjSizeWidth = 0.1;
            MinObjSizeHeight = 0.1;
        }

        var left = (1.0 - MinObjSizeWidth) / 2.0;
        var top = (1.0 - MinObjSizeHeight) / 2.0;

        var shapeRule = new ShapeRule(MinShapeID, "Минимальный размер объекта", true, true, false,
        [
            new Point(left, top),
            new Point(left + MinObjSizeWidth, top),
            new Point(left + MinObjSizeWidth, top + MinObjSizeHeight),
            new Point(left, top + MinObjSizeHeight)
        ], false, 4, 4, false, null, strokeDashMask: "5 2");
        SetSizeEdit(shapeRule);
    }

    /// <summary>
    /// Works like the minimum editor but defaults to 0.2. For example, a width of 0.2 gives left
    /// 0.4 and a right edge of 0.6.
    /// </summary>
    private void EditMaxObjectSize()
    {
        IsEditMaxObjectSizeMode = true;
        SaveSettingsProvider.IsSaveBtnEnabled = false;
        if (DoubleUtil.IsZero(MaxObjSizeWidth) && DoubleUtil.IsZero(MaxObjSizeHeight))
        {
            MaxObjSizeWidth = 0.2;
            MaxObjSizeHeight = 0.2;
        }

        var left = (1.0 - MaxObjSizeWidth) / 2.0;
        var top = (1.0 - MaxObjSizeHeight) / 2.0;

        var shapeRule = new ShapeRule(MaxShapeID, "Максимальный размер объекта", true, true, false,
        [
            new Point(left, top),
            new Point(left + MaxObjSizeWidth, top),
            new Point(left + MaxObjSizeWidth, top + MaxObjSizeHeight),
            new Point(left, top + MaxObjSizeHeight)
        ], false, 4, 4, false, null, strokeDashMask: "5 2");
        SetSizeEdit(shapeRule);
    }

    /// <summary>
    /// Removes the max-size shape, re-enables save and leaves edit mode. First throws if no shape
    /// with ID 101 is in the figure, so this must run only after EditMaxObjectSize has drawn it.
    /// </summary>
    public void CancelEditMaxObjectSize()
    {
        IsCancelObjectSizeMode = true;
        SaveSettingsProvider.IsSaveBtnEnabled = true;
        var shape = _constructorFigure.Shapes.First(sh => sh.ID == MaxShapeID);
        Shapes.Remove(shape);
        CancelSizeEdit();

        IsCancelObjectSizeMode = false;
        IsEditMaxObjectSizeMode = false;
    }

    /// <summary>
    /// Counterpart for the minimum shape (ID 100), with the same requirement that the shape was
    /// drawn first.
    /// </summary>
    public void CancelEditMinObjectSize()
    {
        IsCancelObjectSizeMode = true;
        SaveSettingsProvider.IsSaveBtnEnabled = true;
        var shape = _constructorFigure.Shapes.First(sh => sh.ID == MinShapeID);
        Shapes.Remove(shape);
        CancelSizeEdit();

        IsCancelObjectSizeMode = false;
        IsEditMinObjectSizeMode = false;
    }


    /// <summary>
    /// The figure's rules are updated first, and then the shape's restricted size becomes the new
    /// maximum and is pushed. The minimum is then clamped and pushed too, because a smaller max can
    /// leave an old min above it: a min width of 0.4 with a new max of 0.3 becomes 0.3. The method
    /// ends by removing the shape through the cancel path.
    /// </summary>
    private void ApplyEditMaxObjectSize()
    {
        _constructorFigure.UpdateRules();
        var shape = _constructorFigure.Shapes.First(sh => sh.ID == MaxShapeID);
        MaxObjSizeWidth = shape.GetRestrictedWidth();
        MaxObjSizeHeight = shape.GetRestrictedHeight();
        SetMaxSize();
        if (ShouldValidateSize)
        {
            MinObjSizeHeight = Math.Min(MinObjSizeHeight, MaxObjSizeHeight);
            MinObjSizeWidth = Math.Min(MinObjSizeWidth, MaxObjSizeWidth);
        }
        
        SetMinSize();
        CancelEditMaxObjectSize();
    }

    /// <summary>
    /// Protected helpers that convert the stored sizes with GeometryHelper.ToAnalyticsSize.
    /// </summary>
    protected SizeF GetMaxSize() => GeometryHelper.ToAnalyticsSize(MaxObjSizeWidth, MaxObjSizeHeight);

    protected SizeF GetMinSize() => GeometryHelper.ToAnalyticsSize(MinObjSizeWidth, MinObjSizeHeight);
    
    /// <summary>
    /// Hook that runs after either edit mode changes; it does nothing unless overridden.
    /// </summary>
    protected virtual void RaiseCanEditSize() { }

    /// <summary>
    /// Only the minimum is read, clamped and pushed, and the maximum is left unchanged. For
    /// example, a dragged min width of 0.5 with a max of 0.2 is stored as 0.2 when validation is
    /// on.
    /// </summary>
    private void ApplyEditMinObjectSize()
    {
        _constructorFigure.UpdateRules();
        var shape = _constructorFigure.Shapes.First(sh => sh.ID == MinShapeID);
        MinObjSizeWidth = shape.GetRestrictedWidth();
        MinObjSizeHeight = shape.GetRestrictedHeight();
        if (ShouldValidateSize)
        {
            MinObjSizeHeight = Math.Min(MinObjSizeHeight, MaxObjSizeHeight);
            MinObjSizeWidth = Math.Min(MinObjSizeWidth, MaxObjSizeWidth);
        }

        SetMinSize();
        CancelEditMinObjectSize();
    }

    /// <summary>
    /// Copies both sizes into the editable properties unchanged; no clamping between them is done
    /// here.
    /// </summary>
    protected void OnParameterObjectInitialized(SizeF minSize, SizeF maxSize)
    {
        MinObjSizeWidth = minSize.Width;
        MinObjSizeHeight = minSize.Height;
        MaxObjSizeWidth = maxSize.Width;
        MaxObjSizeHeight = maxSize.Height;
    }


    /// <summary>
    /// Any open size edit is cancelled, which discards the dragged shape, before both stored sizes
    /// are pushed and the subclass applies the rest. With no figure it stops after base.Apply,
    /// because cancelling needs the figure's shapes.
    /// </summary>
    protected override void Apply()
    {
        base.Apply();
        if (_constructorFigure is null) return;
        if (IsEditMaxObjectSizeMode) CancelEditMaxObjectSize();
        if (IsEditMinObjectSizeMode) CancelEditMinObjectSize();
        SetMaxSize();
        SetMinSize();
        InternalApply();
    }

    protected abstract void InternalApply();
}
