/*
 * A templated WPF control that pairs a main content with a menu content and tracks whether the
 * menu is open. A right button press over the control opens the menu when CanMenuBeOpened is true
 * and closes it otherwise. Setting either IsSelected or CanMenuBeOpened to false also closes the
 * menu through their change callbacks. The template is expected to supply the two named parts,
 * which are looked up after the template is applied.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace TelreRex.UICommon;

[TemplatePart(Name = MainContentPart, Type = typeof(FrameworkElement))]
[TemplatePart(Name = MenuContentPart, Type = typeof(FrameworkElement))]
public class CoolMenu : Control
{
    #region Template Part Names

    private const string MainContentPart = "PART_MainContent";
    private const string MenuContentPart = "PART_MenuContent";

    #endregion

    /// <summary>
    /// These hold the template parts found in OnApplyTemplate. They are null before a template is
    /// applied, or when a part is missing or is not a FrameworkElement.
    /// </summary>
    private FrameworkElement _mainContent;
    private FrameworkElement _menuContent;

    #region Dependency Properties

    public static readonly DependencyProperty MainContentProperty = DependencyProperty.Register(
        nameof(MainContent),
        typeof(object),
        typeof(CoolMenu),
        new PropertyMetadata(null));

    public static readonly DependencyProperty MenuContentProperty = DependencyProperty.Register(
        nameof(MenuContent),
        typeof(object),
        typeof(CoolMenu),
        new PropertyMetadata(null));

    public static readonly DependencyProperty IsMenuOpenProperty =
    DependencyProperty.Register(
        nameof(IsMenuOpen),
        typeof(bool),
        typeof(CoolMenu),
        new PropertyMetadata(false, OnIsMenuOpenChanged));

    public static readonly DependencyProperty CanMenuBeOpenedProperty =
        DependencyProperty.Register(
            nameof(CanMenuBeOpened),
            typeof(bool),
            typeof(CoolMenu),
            new PropertyMetadata(true, OnCanMenuBeOpenedChanged));

    public static readonly DependencyProperty IsSelectedProperty =
        DependencyProperty.Register(
            nameof(IsSelected),
            typeof(bool),
            typeof(CoolMenu),
            new PropertyMetadata(false, OnIsSelectedChanged));
    
    /// <summary>
    /// Only a change to false matters: deselecting the control closes the menu, while selecting it
    /// leaves IsMenuOpen as it was.
    /// </summary>
    private static void OnIsSelectedChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
    {
        if ((bool) e.NewValue == false)
        {
            ((CoolMenu)element).IsMenuOpen = false;
        }
    }

    /// <summary>
    /// This follows the same rule as IsSelected, so withdrawing permission closes a menu that is
    /// already open.
    /// </summary>
    private static void OnCanMenuBeOpenedChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
    {
        if ((bool) e.NewValue == false)
        {
            ((CoolMenu)element).IsMenuOpen = false;
        }
    }

    private static void OnIsMenuOpenChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
    {
    }
    
    #endregion
    
    #region Public Properties

    public object MainContent
    {
        get => GetValue(MainContentProperty);
        set => SetValue(MainContentProperty, value);
    }
    
    public object MenuContent
    {
        get => GetValue(MenuContentProperty);
        set => SetValue(MenuContentProperty, value);
    }

    public bool IsMenuOpen
    {
        get => (bool)GetValue(IsMenuOpenProperty);
        set => SetValue(IsMenuOpenProperty, value);
    }

    public bool CanMenuBeOpened
    {
        get => (bool)GetValue(CanMenuBeOpenedProperty);
        set => SetValue(CanMenuBeOpenedProperty, value);
    }

    public bool IsSelected
    {
        get => (bool) GetValue(IsSelectedProperty);

        set => SetValue(IsSelectedProperty, value);
    }

    #endregion

    static CoolMenu() {
        // Points the default style key at this type so that WPF looks up the theme style and
        // template for CoolMenu rather than for Control.
        DefaultStyleKeyProperty.OverrideMetadata(typeof(CoolMenu), new FrameworkPropertyMetadata(typeof(CoolMenu)));
    }

    protected override void OnPreviewMouseRightButtonDown(MouseButtonEventArgs e)
    {
        base.OnPreviewMouseRightButtonDown(e);
        // The preview event runs in the tunnelling phase, so this still fires when a child handles
        // the press. Assigning CanMenuBeOpened means a menu that cannot be opened is set closed
        // instead of opened.
        IsMenuOpen = CanMenuBeOpened;
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        
        _mainContent = GetTemplateChild(MainContentPart) as FrameworkElement;
        _menuContent = GetTemplateChild(MenuContentPart) as FrameworkElement;
    }
}
