/*
 * UserControl code-behind exposing one bindable flag, VisibleOthersProperties, which is false by
 * default.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelreRex.EventFeed.Views;

public partial class FindNumberContent : UserControl
{
    /// <summary>
    /// Registered as VisibleOthersProperties, the name XAML bindings use; IsWagonViewProperty is
    /// only the C# field holding it.
    /// </summary>
    public static readonly DependencyProperty IsWagonViewProperty =
        DependencyProperty.Register(nameof(VisibleOthersProperties), typeof(bool), typeof(FindNumberContent),
            new PropertyMetadata(false));

    public FindNumberContent()
    {
        InitializeComponent();
    }

    public bool VisibleOthersProperties
    {
        get => (bool) GetValue(IsWagonViewProperty);
        set => SetValue(IsWagonViewProperty, value);
    }
}
