// Stand-in for MahApps.Metro (not served here): RangeSlider as two plain sliders, one for each
// end of the range, kept so that LowerValue never exceeds UpperValue.
using System;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace MahApps.Metro.Controls;

public class RangeSlider : RangeBase
{
    public static readonly RoutedEvent LowerValueChangedEvent = EventManager.RegisterRoutedEvent(
        nameof(LowerValueChanged), RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(RangeSlider));

    public static readonly RoutedEvent UpperValueChangedEvent = EventManager.RegisterRoutedEvent(
        nameof(UpperValueChanged), RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(RangeSlider));

    // Coercion keeps the value asked for, so setting LowerValue beyond the old UpperValue and then
    // a larger UpperValue ends with both as asked.
    public static readonly DependencyProperty LowerValueProperty = DependencyProperty.Register(
        nameof(LowerValue), typeof(double), typeof(RangeSlider),
        new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnLowerValueChanged, CoerceLowerValue));

    public static readonly DependencyProperty UpperValueProperty = DependencyProperty.Register(
        nameof(UpperValue), typeof(double), typeof(RangeSlider),
        new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnUpperValueChanged, CoerceUpperValue));

    static RangeSlider()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(RangeSlider), new FrameworkPropertyMetadata(typeof(RangeSlider)));
    }

    public event RoutedPropertyChangedEventHandler<double> LowerValueChanged
    {
        add => AddHandler(LowerValueChangedEvent, value);
        remove => RemoveHandler(LowerValueChangedEvent, value);
    }

    public event RoutedPropertyChangedEventHandler<double> UpperValueChanged
    {
        add => AddHandler(UpperValueChangedEvent, value);
        remove => RemoveHandler(UpperValueChangedEvent, value);
    }

    public double LowerValue
    {
        get => (double)GetValue(LowerValueProperty);
        set => SetValue(LowerValueProperty, value);
    }

    public double UpperValue
    {
        get => (double)GetValue(UpperValueProperty);
        set => SetValue(UpperValueProperty, value);
    }

    protected override void OnMinimumChanged(double oldMinimum, double newMinimum)
    {
        base.OnMinimumChanged(oldMinimum, newMinimum);
        CoerceValue(LowerValueProperty);
        CoerceValue(UpperValueProperty);
    }

    protected override void OnMaximumChanged(double oldMaximum, double newMaximum)
    {
        base.OnMaximumChanged(oldMaximum, newMaximum);
        CoerceValue(UpperValueProperty);
        CoerceValue(LowerValueProperty);
    }

    private static object CoerceLowerValue(DependencyObject d, object baseValue)
    {
        var slider = (RangeSlider)d;
        return Math.Max(slider.Minimum, Math.Min((double)baseValue, Math.Min(slider.UpperValue, slider.Maximum)));
    }

    private static object CoerceUpperValue(DependencyObject d, object baseValue)
    {
        var slider = (RangeSlider)d;
        return Math.Min(slider.Maximum, Math.Max((double)baseValue, Math.Max(slider.LowerValue, slider.Minimum)));
    }

    private static void OnLowerValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var slider = (RangeSlider)d;
        slider.CoerceValue(UpperValueProperty);
        slider.RaiseEvent(new RoutedPropertyChangedEventArgs<double>((double)e.OldValue, (double)e.NewValue, LowerValueChangedEvent));
    }

    private static void OnUpperValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var slider = (RangeSlider)d;
        slider.CoerceValue(LowerValueProperty);
        slider.RaiseEvent(new RoutedPropertyChangedEventArgs<double>((double)e.OldValue, (double)e.NewValue, UpperValueChangedEvent));
    }
}
