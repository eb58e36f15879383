/*
 * Code-behind for a MahAppsWindow; construction only loads the window's XAML-defined content.
 */
using System.Windows;
using TelreRex.UICommon;

namespace TelreRex.Client.Views.Settings;

public partial class SystemInfoWindow : MahAppsWindow
{
	public SystemInfoWindow()
	{
		InitializeComponent();
	}
}
