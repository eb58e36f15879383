/*
 * Attached properties that, once Observe is set true on an element, update ObservedSize from its
 * actual size whenever its size or DataContext changes. When OriginalFrameSize has a non-zero
 * width and height, the reported width is computed from the actual height and that aspect ratio
 * instead of ActualWidth. Observe's change callback adds or removes both handlers, so setting it
 * false stops the updates.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace TelreRex.UICommon;

public static class SizeObserver
{
    /// <summary>
    /// The callback fires only on a real value change, so handlers are added once per false-to-true
    /// change.
    /// </summary>
    public static readonly DependencyProperty ObserveProperty = DependencyProperty.RegisterAttached(
        "Observe", typeof(bool), typeof(SizeObserver), new FrameworkPropertyMetadata(OnObserveChanged));

    public static readonly DependencyProperty ObservedSizeProperty = DependencyProperty.RegisterAttached(
        "ObservedSize", typeof(Size), typeof(SizeObserver));

    /// <summary>
    /// Defaults to an empty size, which turns the aspect-ratio width off.
    /// </summary>
    public static readonly DependencyProperty OriginalFrameSizeProperty = DependencyProperty.RegisterAttached(
        "OriginalFrameSize", typeof(Size), typeof(SizeObserver), new PropertyMetadata(default(Size)));

    public static bool GetObserve(FrameworkElement fe)
    {
        return (bool)fe.GetValue(ObserveProperty);
    }

    public static void SetObserve(FrameworkElement fe, bool observe)
    {
        fe.SetValue(ObserveProperty, observe);
    }

    public static Size GetObservedSize(FrameworkElement fe)
    {
        return (Size)fe.GetValue(ObservedSizeProperty);
    }

    public static void SetObservedSize(FrameworkElement fe, Size observedSize)
    {
        fe.SetValue(ObservedSizeProperty, observedSize);
    }

    public static Size GetOriginalFrameSize(FrameworkElement fe)
    {
        return (Size)fe.GetValue(OriginalFrameSizeProperty);
    }

    public static void SetOriginalFrameSize(FrameworkElement fe, SizeD originalSize)
    {
        fe.SetValue(OriginalFrameSizeProperty, originalSize);
    }

    private static void OnObserveChanged(
        DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
    {
        var dpo = (FrameworkElement)dependencyObject;

        // Setting Observe does not update ObservedSize at once; the first value comes with the
        // next size or DataContext change.
        if ((bool)e.NewValue)
        {
            dpo.DataContextChanged += OnFrameworkElementOnDataContextChanged;
            dpo.SizeChanged        += OnFrameworkElementSizeChanged;
        }
        else
        {
            dpo.DataContextChanged -= OnFrameworkElementOnDataContextChanged;
            dpo.SizeChanged        -= OnFrameworkElementSizeChanged;
        }
    }

    private static void OnFrameworkElementOnDataContextChanged(
        object sender, DependencyPropertyChangedEventArgs e)
    {
        UpdateObservedSizesForFrameworkElement((FrameworkElement)sender);
    }

    private static void OnFrameworkElementSizeChanged(object sender, SizeChangedEventArgs e)
    {
        UpdateObservedSizesForFrameworkElement((FrameworkElement)sender);
    }

    private static void UpdateObservedSizesForFrameworkElement(FrameworkElement fe)
    {
        var originalSize = (Size)fe.GetValue(OriginalFrameSizeProperty);

        var width = fe.ActualWidth;

        // Both sides must be non-zero: original 1920x1080 and ActualHeight 540 give width 960,
        // whatever ActualWidth is.
        if (Math.Abs(originalSize.Width) > double.Epsilon &&
            Math.Abs(originalSize.Height) > double.Epsilon)
        {
            var aspect = originalSize.Width / originalSize.Height;
            width = fe.ActualHeight * aspect;
        }

        // SetCurrentValue keeps any binding set on ObservedSize in place, so the bound source
        // still receives the value.
        fe.SetCurrentValue(ObservedSizeProperty, new Size(width, fe.ActualHeight));
    }
}
