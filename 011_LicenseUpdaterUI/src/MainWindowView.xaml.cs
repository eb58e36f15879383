/*
 * Code-behind for the main window: it creates the view model, makes it the DataContext before the
 * XAML is loaded, and on close detaches the DataContext and disposes the view model.
 */
using System;
using System.Windows;

namespace LicenseUpdater.UI
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		#region Properties / Indexers

		private readonly MainWindowViewModel _viewModel;

		#endregion

		#region Constructor

		[System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "VirtualMemberCallInContructor")]
		public MainWindow()
		{
			// The DataContext is assigned before InitializeComponent, so bindings declared in XAML
			// see the view model as soon as the markup is built.
			DataContext = _viewModel = new MainWindowViewModel(this);
			InitializeComponent();
		}

		#endregion

		#region Auxiliary functions

		protected override void OnClosed(EventArgs e)
		{
			// Detach bindings first so nothing reads the view model after it has been disposed.
			DataContext = null;
			_viewModel.Dispose();
			base.OnClosed(e);
		}

		#endregion
	}
}
