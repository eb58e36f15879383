using System.Windows.Controls;

using ConfigGUI.ViewModel.EditChannelModules.EditChannelModules;

namespace ConfigGUI.View.EditChannelModules.ChannelSource;

/// <summary>
/// The source editor's view; its view model (EditChannelArchiveServerSourceViewModel) holds the logic.
/// </summary>
public partial class EditChannelArchiveServerSource : UserControl
{
    public EditChannelArchiveServerSource()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The editable box's text changes bubble up from its inner TextBox. A server address the user
    /// retypes (the box has the keyboard focus) drops the connection to the old server, so its source
    /// is not saved under the new address; the address the view model writes while the source loads
    /// does not.
    /// </summary>
    private void FoundServersComboBox_OnTextChanged(object sender, TextChangedEventArgs e)
    {
        if (FoundServersComboBox.IsKeyboardFocusWithin && DataContext is EditChannelArchiveServerSourceViewModel dataContext)
            dataContext.FoundServerTextChangedCommand.Execute(null);
    }
}
