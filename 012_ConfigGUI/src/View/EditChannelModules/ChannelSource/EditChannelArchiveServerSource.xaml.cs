using System.Windows;
using System.Windows.Controls;

using ConfigGUI.ViewModel.EditChannelModules.EditChannelModules;

namespace ConfigGUI.View.EditChannelModules.ChannelSource;

/// <summary>
/// The source editor's view; its view model (EditChannelArchiveServerSourceViewModel) holds the logic.
/// </summary>
public partial class EditChannelArchiveServerSource : UserControl
{
    private TextBox? _subscribedTextBox;

    public EditChannelArchiveServerSource()
    {
        InitializeComponent();
    }

    /// <summary>
    /// A retyped server address drops the connection to the old server, so its source is not saved
    /// under the new address.
    /// </summary>
    private void TextBoxOnTextChanged(object sender, TextChangedEventArgs e)
    {
        if (DataContext is EditChannelArchiveServerSourceViewModel dataContext
            && dataContext.FoundServerTextChangedCommand.CanExecute(null))
            dataContext.FoundServerTextChangedCommand.Execute(null);
    }

    /// <summary>
    /// GotFocus bubbles up from the editable ComboBox's inner TextBox, which arrives as
    /// OriginalSource. Only the user's typing is followed: the address the view model writes into
    /// the box while the source loads comes before any focus.
    /// </summary>
    private void FoundServersComboBox_OnGotFocus(object sender, RoutedEventArgs e)
    {
        if (_subscribedTextBox == null && e.OriginalSource is TextBox textBox)
        {
            _subscribedTextBox = textBox;
            _subscribedTextBox.TextChanged += TextBoxOnTextChanged;
        }
    }

    private void FoundServersComboBox_OnLostFocus(object sender, RoutedEventArgs e) => Unsubscribe();

    private void FoundServersComboBox_OnUnloaded(object sender, RoutedEventArgs e) => Unsubscribe();

    private void Unsubscribe()
    {
        if (_subscribedTextBox == null)
            return;
        _subscribedTextBox.TextChanged -= TextBoxOnTextChanged;
        _subscribedTextBox = null;
    }
}
