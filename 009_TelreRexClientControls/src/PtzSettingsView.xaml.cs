using System.Windows.Controls;

namespace TelreRex.Client.Controls
{
	/// <summary>
	/// Interaction logic for PtzSettingsView.xaml
	/// </summary>
	public partial class PtzSettingsView : UserControl
	{
		/// <summary>
		/// Only loads the markup; this file adds no logic of its own.
		/// </summary>
		public PtzSettingsView()
		{
			InitializeComponent();
		}
	}
}
