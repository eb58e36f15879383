/*
 * Lookless control; its template comes from a default style keyed by this type.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelreRex.Client.Controls
{
	public class SocketCellView : Control
	{
		static SocketCellView()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(SocketCellView),
				new FrameworkPropertyMetadata(typeof(SocketCellView)));
		}
	}
}
