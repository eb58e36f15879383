// Stand-in for MahApps.Metro (not served here): NumericUpDown as a plain text box with up and
// down buttons, its value kept between Minimum and Maximum.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace MahApps.Metro.Controls;

[TemplatePart(Name = "PART_TextBox", Type = typeof(TextBox))]
[TemplatePart(Name = "PART_NumericUp", Type = typeof(RepeatButton))]
[TemplatePart(Name = "PART_NumericDown", Type = typeof(RepeatButton))]
public class NumericUpDown : Control
{
    public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
        nameof(ValueChanged), RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double?>), typeof(NumericUpDown));

    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
        nameof(Value), typeof(double?), typeof(NumericUpDown),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

    public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
        nameof(Minimum), typeof(double), typeof(NumericUpDown), new PropertyMetadata(double.MinValue, OnLimitChanged));

    public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
        nameof(Maximum), typeof(double), typeof(NumericUpDown), new PropertyMetadata(double.MaxValue, OnLimitChanged));

    public static readonly DependencyProperty IntervalProperty = DependencyProperty.Register(
        nameof(Interval), typeof(double), typeof(NumericUpDown), new PropertyMetadata(1d));

    private TextBox _textBox;

    static NumericUpDown()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(NumericUpDown), new FrameworkPropertyMetadata(typeof(NumericUpDown)));
    }

    public event RoutedPropertyChangedEventHandler<double?> ValueChanged
    {
        add => AddHandler(ValueChangedEvent, value);
        remove => RemoveHandler(ValueChangedEvent, value);
    }

    public double? Value
    {
        get => (double?)GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }

    public double Minimum
    {
        get => (double)GetValue(MinimumProperty);
        set => SetValue(MinimumProperty, value);
    }

    public double Maximum
    {
        get => (double)GetValue(MaximumProperty);
        set => SetValue(MaximumProperty, value);
    }

    /// <summary>
    /// The step of the up and down buttons.
    /// </summary>
    public double Interval
    {
        get => (double)GetValue(IntervalProperty);
        set => SetValue(IntervalProperty, value);
    }

    public override void OnApplyTemplate()
    {
        if (_textBox != null)
        {
            _textBox.LostFocus -= TextBoxOnLostFocus;
            _textBox.KeyDown -= TextBoxOnKeyDown;
        }

        base.OnApplyTemplate();

        _textBox = GetTemplateChild("PART_TextBox") as TextBox;
        if (_textBox != null)
        {
            _textBox.LostFocus += TextBoxOnLostFocus;
            _textBox.KeyDown += TextBoxOnKeyDown;
            WriteText();
        }

        if (GetTemplateChild("PART_NumericUp") is RepeatButton up)
            up.Click += (_, _) => Step(Interval);
        if (GetTemplateChild("PART_NumericDown") is RepeatButton down)
            down.Click += (_, _) => Step(-Interval);
    }

    private void Step(double delta) => SetCurrentValue(ValueProperty, (Value ?? 0) + delta);

    private void TextBoxOnKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
            ReadText();
    }

    private void TextBoxOnLostFocus(object sender, RoutedEventArgs e) => ReadText();

    /// <summary>
    /// Empty text clears the value; text that is no number is replaced by the current value.
    /// </summary>
    private void ReadText()
    {
        var text = _textBox.Text;
        if (string.IsNullOrWhiteSpace(text))
            SetCurrentValue(ValueProperty, null);
        else if (double.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out var value))
            SetCurrentValue(ValueProperty, value);

        WriteText();
    }

    private void WriteText()
    {
        if (_textBox != null)
            _textBox.Text = Value?.ToString(CultureInfo.CurrentCulture) ?? string.Empty;
    }

    private static object CoerceValue(DependencyObject d, object baseValue)
    {
        var control = (NumericUpDown)d;
        return baseValue is double value ? Math.Min(Math.Max(value, control.Minimum), control.Maximum) : null;
    }

    private static void OnLimitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        => d.CoerceValue(ValueProperty);

    private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var control = (NumericUpDown)d;
        control.WriteText();
        control.RaiseEvent(new RoutedPropertyChangedEventArgs<double?>((double?)e.OldValue, (double?)e.NewValue, ValueChangedEvent));
    }
}
