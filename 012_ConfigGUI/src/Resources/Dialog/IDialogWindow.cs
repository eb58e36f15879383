namespace ConfigGUI.Resources.Dialog;

/// <summary>
/// A dialog that the channel editor shows in the main window's dialog host
/// (MaterialDesignDialogHelper.ShowDialog); it closes the host with true or false.
/// </summary>
public interface IDialogWindow;
