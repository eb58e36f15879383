namespace ConfigGUI.Resources.Controls;

/// <summary>
/// An editable combo box that narrows its items to the typed text: the client's FilterComboBox
/// (009), built by TelreRex.ClientCore (031), under the name ConfigGUI's views use.
/// </summary>
public class FilterComboBox : TelreRex.Client.Controls.FilterComboBox
{
}
