using System.Windows;

namespace LicenseUpdater.UI
{
	public partial class App : Application
	{
		protected override void OnStartup(StartupEventArgs e)
		{
			base.OnStartup(e);
			new MainWindow().Show();
		}
	}
}
