// Stand-in for gong-wpf-dragdrop (not served here): the attached properties that make an element a
// drag source or a drop target, and the drag and drop itself, done with WPF's own and handed to the
// IDragSource and IDropTarget handlers.
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using GongSolutions.Wpf.DragDrop.DragFilters;

namespace GongSolutions.Wpf.DragDrop;

public static class DragDrop
{
    private const string DataFormat = "GongSolutions.Wpf.DragDrop";

    public static readonly DependencyProperty IsDragSourceProperty = DependencyProperty.RegisterAttached(
        "IsDragSource", typeof(bool), typeof(DragDrop), new UIPropertyMetadata(false, OnIsDragSourceChanged));

    public static readonly DependencyProperty IsDropTargetProperty = DependencyProperty.RegisterAttached(
        "IsDropTarget", typeof(bool), typeof(DragDrop), new UIPropertyMetadata(false, OnIsDropTargetChanged));

    public static readonly DependencyProperty DragHandlerProperty = DependencyProperty.RegisterAttached(
        "DragHandler", typeof(IDragSource), typeof(DragDrop), new PropertyMetadata(null));

    public static readonly DependencyProperty DropHandlerProperty = DependencyProperty.RegisterAttached(
        "DropHandler", typeof(IDropTarget), typeof(DragDrop), new PropertyMetadata(null));

    // The press that may become a drag, and the drag under way; there is one mouse.
    private static DragInfo _pressed;
    private static Point _pressedAt;
    private static DragInfo _dragging;
    private static DropTargetAdorner _adorner;
    private static readonly IDragSource DefaultDragHandler = new DefaultDragHandler();

    public static bool GetIsDragSource(UIElement target) => (bool)target.GetValue(IsDragSourceProperty);

    public static void SetIsDragSource(UIElement target, bool value) => target.SetValue(IsDragSourceProperty, value);

    public static bool GetIsDropTarget(UIElement target) => (bool)target.GetValue(IsDropTargetProperty);

    public static void SetIsDropTarget(UIElement target, bool value) => target.SetValue(IsDropTargetProperty, value);

    public static IDragSource GetDragHandler(UIElement target) => (IDragSource)target.GetValue(DragHandlerProperty);

    public static void SetDragHandler(UIElement target, IDragSource value) => target.SetValue(DragHandlerProperty, value);

    public static IDropTarget GetDropHandler(UIElement target) => (IDropTarget)target.GetValue(DropHandlerProperty);

    public static void SetDropHandler(UIElement target, IDropTarget value) => target.SetValue(DropHandlerProperty, value);

    private static void OnIsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not UIElement element)
            return;

        element.PreviewMouseLeftButtonDown -= SourceOnMouseDown;
        element.PreviewMouseMove -= SourceOnMouseMove;
        element.PreviewMouseLeftButtonUp -= SourceOnMouseUp;
        if (!(bool)e.NewValue)
            return;

        element.PreviewMouseLeftButtonDown += SourceOnMouseDown;
        element.PreviewMouseMove += SourceOnMouseMove;
        element.PreviewMouseLeftButtonUp += SourceOnMouseUp;
    }

    private static void OnIsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not UIElement element)
            return;

        element.DragEnter -= TargetOnDragOver;
        element.DragOver -= TargetOnDragOver;
        element.DragLeave -= TargetOnDragLeave;
        element.Drop -= TargetOnDrop;
        element.AllowDrop = (bool)e.NewValue;
        if (!(bool)e.NewValue)
            return;

        element.DragEnter += TargetOnDragOver;
        element.DragOver += TargetOnDragOver;
        element.DragLeave += TargetOnDragLeave;
        element.Drop += TargetOnDrop;
    }

    private static void SourceOnMouseDown(object sender, MouseButtonEventArgs e)
    {
        _pressed = null;
        if (e.ClickCount != 1 || !DragStartFilter.CanStartDrag(e.OriginalSource as DependencyObject))
            return;

        _pressed = DragInfo.Create((UIElement)sender, e.OriginalSource as DependencyObject);
        _pressedAt = e.GetPosition((IInputElement)sender);
    }

    private static void SourceOnMouseUp(object sender, MouseButtonEventArgs e) => _pressed = null;

    /// <summary>
    /// A press that moves past the system's drag distance asks the drag handler (the default one,
    /// which drags the pressed item, where the source names none) for the data and runs the drag;
    /// the handler hears how it ended.
    /// </summary>
    private static void SourceOnMouseMove(object sender, MouseEventArgs e)
    {
        var source = (UIElement)sender;
        if (_pressed == null || _pressed.VisualSource != source || e.LeftButton != MouseButtonState.Pressed)
            return;

        var moved = e.GetPosition(source) - _pressedAt;
        if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance
            && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
            return;

        var dragInfo = _pressed;
        _pressed = null;
        var handler = GetDragHandler(source) ?? DefaultDragHandler;
        try
        {
            if (!handler.CanStartDrag(dragInfo))
                return;

            handler.StartDrag(dragInfo);
            if (dragInfo.Effects == DragDropEffects.None || dragInfo.Data == null)
                return;

            _dragging = dragInfo;
            var result = System.Windows.DragDrop.DoDragDrop(source, new DataObject(DataFormat, dragInfo.Data), dragInfo.Effects);
            if (result == DragDropEffects.None)
                handler.DragCancelled();
            handler.DragDropOperationFinished(result, dragInfo);
        }
        catch (Exception exception) when (handler.TryCatchOccurredException(exception))
        {
        }
        finally
        {
            _dragging = null;
            RemoveAdorner();
        }
    }

    private static void TargetOnDragOver(object sender, DragEventArgs e)
    {
        var target = (UIElement)sender;
        var dropInfo = new DropInfo(target, e, _dragging, DataFormat);
        GetDropHandler(target)?.DragOver(dropInfo);

        if (dropInfo.Effects != DragDropEffects.None && dropInfo.DropTargetAdorner != null)
            ShowAdorner(dropInfo);
        else
            RemoveAdorner();

        e.Effects = dropInfo.Effects;
        e.Handled = true;
    }

    private static void TargetOnDragLeave(object sender, DragEventArgs e)
    {
        RemoveAdorner();
        e.Handled = true;
    }

    /// <summary>
    /// The drop handler takes the data; then the drag handler of the source hears of the drop.
    /// </summary>
    private static void TargetOnDrop(object sender, DragEventArgs e)
    {
        RemoveAdorner();
        var target = (UIElement)sender;
        var handler = GetDropHandler(target);
        var dropInfo = new DropInfo(target, e, _dragging, DataFormat);
        if (handler != null)
        {
            handler.DragOver(dropInfo);
            if (dropInfo.Effects != DragDropEffects.None)
            {
                handler.Drop(dropInfo);
                if (_dragging != null)
                    (GetDragHandler(_dragging.VisualSource) ?? DefaultDragHandler).Dropped(dropInfo);
            }
        }

        e.Effects = dropInfo.Effects;
        e.Handled = true;
    }

    private static void ShowAdorner(DropInfo dropInfo)
    {
        if (_adorner != null && _adorner.GetType() == dropInfo.DropTargetAdorner && _adorner.AdornedElement == dropInfo.VisualTarget)
        {
            _adorner.DropInfo = dropInfo;
            _adorner.InvalidateVisual();
            return;
        }

        RemoveAdorner();
        if (AdornerLayer.GetAdornerLayer(dropInfo.VisualTarget) is not { } layer)
            return;

        _adorner = (DropTargetAdorner)Activator.CreateInstance(dropInfo.DropTargetAdorner, dropInfo.VisualTarget, dropInfo);
        layer.Add(_adorner);
    }

    private static void RemoveAdorner()
    {
        if (_adorner == null)
            return;

        AdornerLayer.GetAdornerLayer(_adorner.AdornedElement)?.Remove(_adorner);
        _adorner = null;
    }
}
