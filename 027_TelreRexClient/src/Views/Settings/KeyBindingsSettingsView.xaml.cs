/*
 * Code-behind for a WPF UserControl whose constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace TelreRex.Client.Views.Settings;

public partial class KeyBindingsSettingsView : UserControl
{
	public KeyBindingsSettingsView()
	{
		InitializeComponent();
	}
}
