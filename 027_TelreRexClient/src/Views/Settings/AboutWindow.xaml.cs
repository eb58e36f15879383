/*
 * Code-behind for a MahAppsWindow; its constructor only loads the XAML-defined layout.
 */
using System.Windows;
using TelreRex.UICommon;

namespace TelreRex.Client.Views.Settings;

public partial class AboutWindow : MahAppsWindow
{
	public AboutWindow()
	{
		InitializeComponent();
	}
}
