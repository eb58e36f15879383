/*
 * Code-behind for a source editor. While the found-servers combo box has focus, it hooks the
 * TextChanged event of the TextBox that raised GotFocus. On each text change it re-raises
 * PropertyChanged for the view model's SelectedServer, if one is selected. LostFocus and Unloaded
 * detach the handler.
 */
using System.Windows;
using System.Windows.Controls;

using ConfigGUI.ViewModel.EditChannelModules.EditChannelModules;

namespace ConfigGUI.View.EditChannelModules.ChannelSource;

/// <summary>
/// Interaction logic for EditChannelDominationExternalSource.xaml
/// </summary>
public partial class EditChannelDominationExternalSource : UserControl
{
    /// <summary>
    /// Set by the first text change and reset when focus is lost, so the next focus subscribes again.
    /// </summary>
    private bool _handlerAttached;
    /// <summary>
    /// Remembered so that LostFocus and Unloaded detach from the same TextBox instance that was
    /// subscribed.
    /// </summary>
    private TextBox? _subscribedTextBox;
    
    public EditChannelDominationExternalSource()
    {
        InitializeComponent();
    }

    private void TextBoxOnTextChanged(object sender, TextChangedEventArgs e)
    {
        // Any exception from the view model notification is ignored, so typing continues.
        try
        {
            _handlerAttached = true;
            if (DataContext is EditChannelDominationExternalSourceViewModel dataContext)
                if (dataContext.SelectedServer != null)
                    dataContext.RaisePropertyChanged(nameof(dataContext.SelectedServer));
        }
        catch (Exception)
        {
            // ignored
        }

    }

    private void FoundServersComboBox_OnGotFocus(object sender, RoutedEventArgs e)
    {
        // GotFocus is routed, so OriginalSource can be an inner element; only a TextBox, such as
        // the editable part of the combo box, gets subscribed.
        if (!_handlerAttached && e.OriginalSource is TextBox textBox)
        {
            _subscribedTextBox = textBox;
            _subscribedTextBox.TextChanged += TextBoxOnTextChanged;
        }
    }

    private void FoundServersComboBox_OnLostFocus(object sender, RoutedEventArgs e)
    {
        if (_subscribedTextBox != null)
            _subscribedTextBox.TextChanged -= TextBoxOnTextChanged;
        _handlerAttached = false;
    }

    private void FoundServersComboBox_OnUnloaded(object sender, RoutedEventArgs e)
    {
        if (_subscribedTextBox != null)
            _subscribedTextBox.TextChanged -= TextBoxOnTextChanged;
    }
}
