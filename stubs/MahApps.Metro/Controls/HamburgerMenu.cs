// Stand-in for MahApps.Metro (not served here): HamburgerMenu as a plain list of menu items beside
// the content, raising ItemInvoked when an item is chosen.
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls;

[TemplatePart(Name = "PART_ButtonsListView", Type = typeof(ListBox))]
public class HamburgerMenu : ContentControl
{
    public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
        nameof(ItemsSource), typeof(IEnumerable), typeof(HamburgerMenu), new PropertyMetadata(null));

    public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register(
        nameof(ItemTemplate), typeof(DataTemplate), typeof(HamburgerMenu), new PropertyMetadata(null));

    private ListBox _buttons;

    static HamburgerMenu()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(HamburgerMenu), new FrameworkPropertyMetadata(typeof(HamburgerMenu)));
    }

    public event EventHandler<HamburgerMenuItemInvokedEventArgs> ItemInvoked;

    public IEnumerable ItemsSource
    {
        get => (IEnumerable)GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    public DataTemplate ItemTemplate
    {
        get => (DataTemplate)GetValue(ItemTemplateProperty);
        set => SetValue(ItemTemplateProperty, value);
    }

    public override void OnApplyTemplate()
    {
        if (_buttons != null)
            _buttons.SelectionChanged -= ButtonsOnSelectionChanged;

        base.OnApplyTemplate();

        _buttons = GetTemplateChild("PART_ButtonsListView") as ListBox;
        if (_buttons != null)
            _buttons.SelectionChanged += ButtonsOnSelectionChanged;
    }

    private void ButtonsOnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (_buttons.SelectedItem is { } item)
            ItemInvoked?.Invoke(this, new HamburgerMenuItemInvokedEventArgs(item));
    }
}
