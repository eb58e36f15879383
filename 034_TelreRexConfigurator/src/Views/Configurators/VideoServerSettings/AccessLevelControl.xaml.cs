/*
 * A WPF user control that steps an AccessLevel up or down with two buttons. Each click asks the
 * current value for its neighbour and writes it back into the Value dependency property. Changes
 * to Value or MaxLevel run a callback that recomputes which buttons are shown, so each button
 * hides at its end of the range.
 */
using System.Windows;
using System.Windows.Controls;
using TelreRex.Enterprise.Domain.Shared.Security;

namespace TelreRex.Configurator.Views.Configurators.VideoServerSettings;

public partial class AccessLevelControl : UserControl
{
    public AccessLevelControl()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Assigns only when TryIncrement reports success, so a refused step leaves Value untouched;
    /// MaxLevel is not checked here, because that limit is kept only by collapsing the button.
    /// </summary>
    private void ButtonIncrement_OnClick(object sender, RoutedEventArgs e)
    {
        if (Value.TryIncrement(out var newValue))
        {
            Value = newValue;
        }
    }

    private void ButtonDecrement_OnClick(object sender, RoutedEventArgs e)
    {
        if (Value.TryDecrement(out var newValue))
        {
            Value = newValue;
        }
    }

    #region Properties

    /// <summary>
    /// Defaults to AccessLevel.ZeroLevel. WPF runs the change callback only on an actual change, so
    /// the default by itself does not trigger a recount of button visibility.
    /// </summary>
    public static readonly DependencyProperty ValueProperty =
        DependencyProperty.Register(nameof(Value), typeof(AccessLevel), typeof(AccessLevelControl),
        new FrameworkPropertyMetadata(AccessLevel.ZeroLevel, FrameworkPropertyMetadataOptions.AffectsRender, OnValueChanged));

    public AccessLevel Value
    {
        get => (AccessLevel) GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }

    public static readonly DependencyProperty MaxLevelProperty =
        DependencyProperty.Register(nameof(MaxLevel), typeof(AccessLevel), typeof(AccessLevelControl),
        new FrameworkPropertyMetadata(AccessLevel.MaxDominationLevel, FrameworkPropertyMetadataOptions.AffectsRender, OnMaxLevelChanged));

    public AccessLevel MaxLevel
    {
        get => (AccessLevel)GetValue(MaxLevelProperty);
        set => SetValue(MaxLevelProperty, value);
    }

    #endregion
    #region Private methods

    private static void OnValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
        ((AccessLevelControl) obj).CheckButtonsVisibility();
    }

    private static void OnMaxLevelChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
        ((AccessLevelControl) obj).CheckButtonsVisibility();
    }

    private void CheckButtonsVisibility()
    {
        // Example: with MaxLevel equal to Value, the increment button collapses even when
        // Value.IsMax is false. The decrement button depends only on IsMin.
        IncrementButton.Visibility = Value.IsMax || Value >= MaxLevel ? Visibility.Collapsed : Visibility.Visible;
        DecrementButton.Visibility = Value.IsMin ? Visibility.Collapsed : Visibility.Visible;
    }

    #endregion
}
