/*
 * User control whose left and right buttons step an integer Value between 0 and Count. Each change
 * to Value or Count, or a button click, re-evaluates which buttons are enabled, so a step is
 * offered only when it stays in range.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelreRex.Client.Controls;

/// <summary>
/// Логика взаимодействия для LeftRightNavigation.xaml
/// </summary>
public partial class LeftRightNavigation : UserControl
{
    public int Count
    {
        get => (int)GetValue(CountProperty);
        set => SetValue(CountProperty, value);
    }

    public static readonly DependencyProperty ValueProperty =
        DependencyProperty.Register(nameof(Value), typeof(int), typeof(LeftRightNavigation),
            new FrameworkPropertyMetadata(0, OnValueChanged));

    public int Value
    {
        get => (int)GetValue(ValueProperty);
        set
        {
            // This clamp runs only through the CLR setter; bindings and styles write the
            // dependency property directly and skip it. With Count 5, setting 7 stores 5 and
            // setting -2 stores 0.
            if (value > Count)
            {
                SetValue(ValueProperty, Count);
                return;
            }

            if (value < 0)
            {
                SetValue(ValueProperty, 0);
                return;
            }

            SetValue(ValueProperty, value);
        }
    }

    public static readonly DependencyProperty CountProperty =
        DependencyProperty.Register(nameof(Count), typeof(int), typeof(LeftRightNavigation),
            new PropertyMetadata(0, OnCountChanged));

    public LeftRightNavigation()
    {
        InitializeComponent();
    }

    private void ButtonLeft_OnClick(object sender, System.Windows.RoutedEventArgs e)
    {
        // The value-changed callback fires only on a real change, so this call also refreshes the
        // buttons when the clamp leaves Value as it was.
        Value--;
        UpdateButtons();
    }

    private void ButtonRight_OnClick(object sender, System.Windows.RoutedEventArgs e)
    {
        Value++;
        UpdateButtons();
    }

    private void UpdateButtons()
    {
        // Right stays enabled only below Count - 1, so with Count 5 it turns off at Value 4; with
        // Count 0 both buttons are off.
        ButtonRight.IsEnabled = Value < Count - 1;
        ButtonLeft.IsEnabled = Value > 0;
    }

    /// <summary>
    /// Both callbacks refresh the buttons so that changes made through bindings, not only clicks,
    /// update them.
    /// </summary>
    private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((LeftRightNavigation)d).UpdateButtons();
    }

    private static void OnCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((LeftRightNavigation)d).UpdateButtons();
    }
}
