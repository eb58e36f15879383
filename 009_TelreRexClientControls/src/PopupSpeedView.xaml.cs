using System.Windows.Controls;

namespace TelreRex.Client.Controls
{
	/// <summary>
	/// Interaction logic for PopupSpeedView.xaml
	/// </summary>
	public partial class PopupSpeedView : UserControl
	{
		/// <summary>
		/// Only loads the markup; this file adds no logic of its own.
		/// </summary>
		public PopupSpeedView()
		{
			InitializeComponent();
		}
	}
}
