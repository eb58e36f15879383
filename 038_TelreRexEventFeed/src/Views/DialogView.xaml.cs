/*
 * Dialog frame whose code-behind only loads markup and registers four dependency properties that
 * callers bind. They hold additional content, a background opacity defaulting to 0.75, a close
 * command and a header text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TelreRex.EventFeed.Views;

public partial class DialogView : UserControl
{
    /// <summary>
    /// Typed as object, so any content value is accepted; the default is null.
    /// </summary>
    public static readonly DependencyProperty AdditionalContentProperty =
        DependencyProperty.Register(nameof(AdditionalContent), typeof(object), typeof(DialogView),
            new PropertyMetadata(null));

    public static readonly DependencyProperty OpacityBackgroundProperty =
        DependencyProperty.Register(nameof(OpacityBackground), typeof(double), typeof(DialogView),
            new PropertyMetadata(0.75));

    /// <summary>
    /// Registered under the name CloseCommand rather than the field's own name, so XAML binds it as
    /// CloseCommand. No metadata is given, so its default is null.
    /// </summary>
    public static readonly DependencyProperty CommandProperty =
        DependencyProperty.Register(nameof(CloseCommand), typeof(ICommand), typeof(DialogView));

    public static readonly DependencyProperty HeaderProperty =
        DependencyProperty.Register(nameof(Header), typeof(string), typeof(DialogView),
            new PropertyMetadata(null));

    public DialogView()
    {
        InitializeComponent();
    }

    public object AdditionalContent
    {
        get => GetValue(AdditionalContentProperty);
        set => SetValue(AdditionalContentProperty, value);
    }

    public double OpacityBackground
    {
        get => (double) GetValue(OpacityBackgroundProperty);
        set => SetValue(OpacityBackgroundProperty, value);
    }

    public ICommand? CloseCommand
    {
        get => (ICommand?)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    public string? Header
    {
        get => (string?)GetValue(HeaderProperty);
        set => SetValue(HeaderProperty, value);
    }
}
