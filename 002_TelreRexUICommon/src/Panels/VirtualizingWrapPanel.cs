using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace TelreRex.UICommon.Panels;

/// <summary>
/// Lays items out in lines like a WrapPanel, all of one size, and creates containers only for the
/// lines in view plus the cache that the items control asks for (GridView: one page each side).
/// Orientation Horizontal fills each line left to right and scrolls vertically; Vertical fills
/// each column top to bottom and scrolls horizontally.
/// </summary>
public class VirtualizingWrapPanel : VirtualizingPanel, IScrollInfo
{
    private const double LineStep = 16;
    private const double WheelStep = 48;

    public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(nameof(Orientation),
        typeof(Orientation), typeof(VirtualizingWrapPanel),
        new FrameworkPropertyMetadata(Orientation.Horizontal, FrameworkPropertyMetadataOptions.AffectsMeasure, OnLayoutChanged));

    /// <summary>
    /// The width of every item; NaN takes the width the first item asks for.
    /// </summary>
    public static readonly DependencyProperty ChildWidthProperty = DependencyProperty.Register(nameof(ChildWidth),
        typeof(double), typeof(VirtualizingWrapPanel),
        new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsMeasure));

    /// <summary>
    /// The height of every item; NaN takes the height the first item asks for.
    /// </summary>
    public static readonly DependencyProperty ChildHeightProperty = DependencyProperty.Register(nameof(ChildHeight),
        typeof(double), typeof(VirtualizingWrapPanel),
        new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsMeasure));

    private Size _extent;
    private Size _viewport;
    private Point _offset;
    private Size _childSize;
    private int _itemsPerLine = 1;

    public Orientation Orientation
    {
        get => (Orientation)GetValue(OrientationProperty);
        set => SetValue(OrientationProperty, value);
    }

    public double ChildWidth
    {
        get => (double)GetValue(ChildWidthProperty);
        set => SetValue(ChildWidthProperty, value);
    }

    public double ChildHeight
    {
        get => (double)GetValue(ChildHeightProperty);
        set => SetValue(ChildHeightProperty, value);
    }

    private ScrollDirection ScrollDirection =>
        Orientation == Orientation.Horizontal ? ScrollDirection.Vertical : ScrollDirection.Horizontal;

    private static void OnLayoutChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var panel = (VirtualizingWrapPanel)d;
        panel._offset = new Point();
        panel.ScrollOwner?.InvalidateScrollInfo();
    }

    #region Layout

    protected override Size MeasureOverride(Size availableSize)
    {
        var itemsControl = ItemsControl.GetItemsOwner(this);
        var count = itemsControl?.HasItems == true ? itemsControl.Items.Count : 0;
        // InternalChildren is read before the generator, which it creates.
        _ = InternalChildren;

        _childSize = GetChildSize(count);
        var vertical = ScrollDirection == ScrollDirection.Vertical;
        var lineLength = vertical ? availableSize.Width : availableSize.Height;
        var itemLength = vertical ? _childSize.Width : _childSize.Height;
        _itemsPerLine = double.IsInfinity(lineLength) || itemLength <= 0
            ? Math.Max(1, count)
            : Math.Max(1, (int)(lineLength / itemLength));
        var lines = (count + _itemsPerLine - 1) / _itemsPerLine;

        _extent = vertical
            ? new Size(_itemsPerLine * _childSize.Width, lines * _childSize.Height)
            : new Size(lines * _childSize.Width, _itemsPerLine * _childSize.Height);
        _viewport = new Size(
            double.IsInfinity(availableSize.Width) ? _extent.Width : availableSize.Width,
            double.IsInfinity(availableSize.Height) ? _extent.Height : availableSize.Height);
        _offset = new Point(
            Math.Max(0, Math.Min(_offset.X, _extent.Width - _viewport.Width)),
            Math.Max(0, Math.Min(_offset.Y, _extent.Height - _viewport.Height)));

        var range = GetRealizedRange(itemsControl, count, lines);
        Realize(range);
        Virtualize(range);

        ScrollOwner?.InvalidateScrollInfo();
        return _viewport;
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        var generator = ItemContainerGenerator;
        for (var i = 0; i < InternalChildren.Count; i++)
        {
            var index = generator.IndexFromGeneratorPosition(new GeneratorPosition(i, 0));
            InternalChildren[i].Arrange(GetItemRect(index));
        }

        return finalSize;
    }

    /// <summary>
    /// ChildWidth and ChildHeight where set; a dimension left NaN comes from the first item's
    /// desired size.
    /// </summary>
    private Size GetChildSize(int count)
    {
        var width = ChildWidth;
        var height = ChildHeight;
        if ((double.IsNaN(width) || double.IsNaN(height)) && count > 0)
        {
            if (InternalChildren.Count == 0)
                Realize(new ItemRange(0, 0));

            var first = InternalChildren[0];
            first.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            if (double.IsNaN(width))
                width = first.DesiredSize.Width;
            if (double.IsNaN(height))
                height = first.DesiredSize.Height;
        }

        return new Size(double.IsNaN(width) ? 0 : width, double.IsNaN(height) ? 0 : height);
    }

    /// <summary>
    /// The lines in view, widened by the cache length before and after.
    /// </summary>
    private ItemRange GetRealizedRange(ItemsControl itemsControl, int count, int lines)
    {
        if (count == 0)
            return new ItemRange(0, -1);

        var vertical = ScrollDirection == ScrollDirection.Vertical;
        var lineSize = vertical ? _childSize.Height : _childSize.Width;
        if (lineSize <= 0)
            return new ItemRange(0, count - 1);

        var offset = vertical ? _offset.Y : _offset.X;
        var viewportLength = vertical ? _viewport.Height : _viewport.Width;
        var cache = itemsControl == null ? new VirtualizationCacheLength(0) : GetCacheLength(itemsControl);
        var pixelsPerUnit = (itemsControl == null ? VirtualizationCacheLengthUnit.Item : GetCacheLengthUnit(itemsControl)) switch
        {
            VirtualizationCacheLengthUnit.Page => viewportLength,
            VirtualizationCacheLengthUnit.Item => lineSize / _itemsPerLine,
            _ => 1,
        };

        var firstLine = (int)Math.Floor((offset - cache.CacheBeforeViewport * pixelsPerUnit) / lineSize);
        var lastLine = (int)Math.Ceiling((offset + viewportLength + cache.CacheAfterViewport * pixelsPerUnit) / lineSize) - 1;
        firstLine = Math.Max(0, firstLine);
        lastLine = Math.Min(lines - 1, lastLine);

        return new ItemRange(firstLine * _itemsPerLine, Math.Min(count - 1, (lastLine + 1) * _itemsPerLine - 1));
    }

    private void Realize(ItemRange range)
    {
        if (range.EndIndex < range.StartIndex)
            return;

        var generator = ItemContainerGenerator;
        var start = generator.GeneratorPositionFromIndex(range.StartIndex);
        var childIndex = start.Offset == 0 ? start.Index : start.Index + 1;

        using (generator.StartAt(start, GeneratorDirection.Forward, true))
        {
            for (var i = range.StartIndex; i <= range.EndIndex; i++, childIndex++)
            {
                var child = (UIElement)generator.GenerateNext(out var isNew);
                if (isNew)
                {
                    if (childIndex >= InternalChildren.Count)
                        AddInternalChild(child);
                    else
                        InsertInternalChild(childIndex, child);
                    generator.PrepareItemContainer(child);
                }

                child.Measure(_childSize);
            }
        }
    }

    private void Virtualize(ItemRange range)
    {
        var generator = ItemContainerGenerator;
        for (var i = InternalChildren.Count - 1; i >= 0; i--)
        {
            var position = new GeneratorPosition(i, 0);
            if (range.Contains(generator.IndexFromGeneratorPosition(position)))
                continue;

            generator.Remove(position, 1);
            RemoveInternalChildRange(i, 1);
        }
    }

    private Rect GetItemRect(int index)
    {
        var line = index / _itemsPerLine;
        var place = index % _itemsPerLine;
        var location = ScrollDirection == ScrollDirection.Vertical
            ? new Point(place * _childSize.Width, line * _childSize.Height)
            : new Point(line * _childSize.Width, place * _childSize.Height);
        return new Rect(new Point(location.X - _offset.X, location.Y - _offset.Y), _childSize);
    }

    protected override void OnItemsChanged(object sender, ItemsChangedEventArgs args)
    {
        switch (args.Action)
        {
            case NotifyCollectionChangedAction.Remove:
            case NotifyCollectionChangedAction.Replace:
                RemoveInternalChildRange(args.Position.Index, args.ItemUICount);
                break;
            case NotifyCollectionChangedAction.Move:
                RemoveInternalChildRange(args.OldPosition.Index, args.ItemUICount);
                break;
        }

        base.OnItemsChanged(sender, args);
    }

    /// <summary>
    /// Scrolls the line of the item into view, so that ScrollIntoView works on items without a
    /// container.
    /// </summary>
    protected override void BringIndexIntoView(int index)
    {
        var rect = GetItemRect(index);
        rect.Offset(_offset.X, _offset.Y);
        MakeVisible(rect);
    }

    #endregion

    #region IScrollInfo

    public bool CanHorizontallyScroll { get; set; }

    public bool CanVerticallyScroll { get; set; }

    public double ExtentWidth => _extent.Width;

    public double ExtentHeight => _extent.Height;

    public double ViewportWidth => _viewport.Width;

    public double ViewportHeight => _viewport.Height;

    public double HorizontalOffset => _offset.X;

    public double VerticalOffset => _offset.Y;

    public ScrollViewer ScrollOwner { get; set; }

    public void LineUp() => SetVerticalOffset(VerticalOffset - LineStep);

    public void LineDown() => SetVerticalOffset(VerticalOffset + LineStep);

    public void LineLeft() => SetHorizontalOffset(HorizontalOffset - LineStep);

    public void LineRight() => SetHorizontalOffset(HorizontalOffset + LineStep);

    public void PageUp() => SetVerticalOffset(VerticalOffset - ViewportHeight);

    public void PageDown() => SetVerticalOffset(VerticalOffset + ViewportHeight);

    public void PageLeft() => SetHorizontalOffset(HorizontalOffset - ViewportWidth);

    public void PageRight() => SetHorizontalOffset(HorizontalOffset + ViewportWidth);

    // The wheel scrolls along the direction the panel scrolls in.
    public void MouseWheelUp() => Scroll(-WheelStep);

    public void MouseWheelDown() => Scroll(WheelStep);

    public void MouseWheelLeft() => SetHorizontalOffset(HorizontalOffset - WheelStep);

    public void MouseWheelRight() => SetHorizontalOffset(HorizontalOffset + WheelStep);

    public void SetHorizontalOffset(double offset)
    {
        offset = Math.Max(0, Math.Min(offset, ExtentWidth - ViewportWidth));
        if (offset == _offset.X)
            return;

        _offset.X = offset;
        ScrollOwner?.InvalidateScrollInfo();
        InvalidateMeasure();
    }

    public void SetVerticalOffset(double offset)
    {
        offset = Math.Max(0, Math.Min(offset, ExtentHeight - ViewportHeight));
        if (offset == _offset.Y)
            return;

        _offset.Y = offset;
        ScrollOwner?.InvalidateScrollInfo();
        InvalidateMeasure();
    }

    public Rect MakeVisible(Visual visual, Rect rectangle)
    {
        if (visual == this || !IsAncestorOf(visual))
            return Rect.Empty;

        var bounds = visual.TransformToAncestor(this).TransformBounds(rectangle);
        bounds.Offset(_offset.X, _offset.Y);
        MakeVisible(bounds);
        return rectangle;
    }

    private void Scroll(double delta)
    {
        if (ScrollDirection == ScrollDirection.Vertical)
            SetVerticalOffset(VerticalOffset + delta);
        else
            SetHorizontalOffset(HorizontalOffset + delta);
    }

    /// <summary>
    /// Scrolls the least that brings <paramref name="bounds"/>, in extent coordinates, into view.
    /// </summary>
    private void MakeVisible(Rect bounds)
    {
        SetHorizontalOffset(ScrollTo(HorizontalOffset, ViewportWidth, bounds.Left, bounds.Right));
        SetVerticalOffset(ScrollTo(VerticalOffset, ViewportHeight, bounds.Top, bounds.Bottom));
    }

    private static double ScrollTo(double offset, double viewport, double start, double end)
    {
        if (start < offset)
            return start;
        if (end > offset + viewport)
            return Math.Min(start, end - viewport);
        return offset;
    }

    #endregion
}
