/*
 * Catel user control usable as a Controls.IVideoPanelView, with analyzer rule CA1063 suppressed;
 * its constructor only loads its XAML content.
 */
using Catel.Windows.Controls;
using System.Diagnostics.CodeAnalysis;

namespace TelreRex.Client.Views;

[SuppressMessage("Design", "CA1063:Implement IDisposable Correctly")]
public partial class ArchiveViewPresentation : UserControl, Controls.IVideoPanelView
{
	public ArchiveViewPresentation()
	{
		InitializeComponent();
	}
}
