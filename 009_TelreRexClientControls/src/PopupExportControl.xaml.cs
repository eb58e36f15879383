using System;
using System.Windows;
using System.Windows.Controls;
using TelreRex.Client.ViewModels;

namespace TelreRex.Client.Controls
{
	/// <summary>
	/// Interaction logic for PopupExportControl.xaml
	/// </summary>
	public partial class PopupExportControl : UserControl
	{
		/// <summary>
		/// Only loads the markup.
		/// </summary>
		public PopupExportControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The cell makes its export panel each time the popup opens.
		/// </summary>
		private void Popup_OnOpened(object sender, EventArgs e) =>
			((ArchiveVideoCellViewModel)((FrameworkElement)sender).DataContext).SetExportPanelCommand.Execute(null);
	}
}
