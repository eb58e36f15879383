using System.Windows.Controls;

namespace TelreRex.Client.Controls
{
	/// <summary>
	/// Interaction logic for SinglePlayerView.xaml
	/// </summary>
	public partial class SinglePlayerView : UserControl
	{
		/// <summary>
		/// Only loads the markup; this file adds no logic of its own.
		/// </summary>
		public SinglePlayerView()
		{
			InitializeComponent();
		}
	}
}
