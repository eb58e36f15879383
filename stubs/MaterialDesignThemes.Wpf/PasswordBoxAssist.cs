// Stands in for MaterialDesignThemes' MaterialDesignThemes.Wpf.PasswordBoxAssist: the attached Password
// property that a PasswordBox keeps equal to its password, so that a view model can bind it.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace MaterialDesignThemes.Wpf;

public static class PasswordBoxAssist
{
    public static readonly DependencyProperty PasswordProperty = DependencyProperty.RegisterAttached(
        "Password", typeof(string), typeof(PasswordBoxAssist),
        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPasswordChanged));

    static PasswordBoxAssist()
    {
        EventManager.RegisterClassHandler(typeof(PasswordBox), PasswordBox.PasswordChangedEvent, new RoutedEventHandler(OnPasswordBoxChanged));
    }

    public static string GetPassword(DependencyObject element) => (string)element.GetValue(PasswordProperty);

    public static void SetPassword(DependencyObject element, string value) => element.SetValue(PasswordProperty, value);

    private static void OnPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is PasswordBox passwordBox && passwordBox.Password != (string)e.NewValue)
        {
            passwordBox.Password = (string)e.NewValue ?? string.Empty;
        }
    }

    private static void OnPasswordBoxChanged(object sender, RoutedEventArgs e)
    {
        var passwordBox = (PasswordBox)sender;
        if (BindingOperations.IsDataBound(passwordBox, PasswordProperty))
        {
            SetPassword(passwordBox, passwordBox.Password);
        }
    }
}
