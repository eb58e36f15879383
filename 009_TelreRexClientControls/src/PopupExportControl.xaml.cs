using System.Windows.Controls;

namespace TelreRex.Client.Controls
{
	/// <summary>
	/// Interaction logic for PopupExportControl.xaml
	/// </summary>
	public partial class PopupExportControl : UserControl
	{
		/// <summary>
		/// Only loads the markup; this file adds no logic of its own.
		/// </summary>
		public PopupExportControl()
		{
			InitializeComponent();
		}
	}
}
