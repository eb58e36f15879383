using MaterialDesignThemes.Wpf;

namespace ConfigGUI.Helpers.Wpf;

/// <summary>
/// Shows a dialog over the main window (its DialogHost "RootDialog") and gives the parameter that
/// the dialog is closed with (DialogHost.CloseDialogCommand).
/// </summary>
public static class MaterialDesignDialogHelper
{
    public const string RootDialogIdentifier = "RootDialog";

    public static async Task<T> ShowDialog<T>(object content)
    {
        var result = await DialogHost.Show(content, RootDialogIdentifier, null);
        return result is T value ? value : default!;
    }

    public static Task ShowDialog(object content) => DialogHost.Show(content, RootDialogIdentifier, null);
}
