// Stand-in for MahApps.Metro (not served here): the base of a custom dialog, shown by
// IDialogCoordinator.ShowMetroDialogAsync in a window of its own.
using System.Windows;
using System.Windows.Controls;

namespace MahApps.Metro.Controls.Dialogs;

public class BaseMetroDialog : ContentControl
{
    public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
        nameof(Title), typeof(string), typeof(BaseMetroDialog), new PropertyMetadata(null));

    /// <summary>
    /// The title of the dialog's window.
    /// </summary>
    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }
}
