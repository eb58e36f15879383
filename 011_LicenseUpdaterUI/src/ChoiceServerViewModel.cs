using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using TelreRex.Discovery;

namespace LicenseUpdater.UI
{
	/// <summary>
	/// Список серверов, найденных в локальной сети, и выбор сервера для работы с лицензией.
	/// </summary>
	public class ChoiceServerViewModel : INotifyPropertyChanged
	{
		private readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;
		private ConnectionInfo _selectedServer;
		private bool _isDiscovering;

		public ObservableCollection<ConnectionInfo> Servers { get; } = new ObservableCollection<ConnectionInfo>();

		public ConnectionInfo SelectedServer
		{
			get { return _selectedServer; }
			set { _selectedServer = value; OnPropertyChanged("SelectedServer"); }
		}

		public bool IsDiscovering
		{
			get { return _isDiscovering; }
			private set { _isDiscovering = value; OnPropertyChanged("IsDiscovering"); }
		}

		public RelayCommand<ConnectionInfo> GetLicenseInfoCommand { get; set; }

		public RelayCommand<ConnectionInfo> UpdateLicenseCommand { get; set; }

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Рассылает запрос поиска и добавляет ответившие серверы; пока идёт один поиск, второй не
		/// начинается. Поиск кончается по своему времени или по токену.
		/// </summary>
		public async void StartServersDiscovery(TelreRexServerDiscovery discovery, CancellationToken cancellationToken)
		{
			if (IsDiscovering)
				return;

			IsDiscovering = true;
			var settings = new ServerDiscoverySettings
			{
				OnServerDiscovered = server => _dispatcher.BeginInvoke(new Action(() => AddServer(server)))
			};

			try
			{
				await discovery.DiscoverAsync(settings, cancellationToken);
			}
			catch (Exception)
			{
				// Поиск прерван закрытием окна или ошибкой сети: найденные серверы остаются в списке.
			}
			finally
			{
				IsDiscovering = false;
			}
		}

		private void AddServer(DiscoveredServer server)
		{
			if (Servers.Any(x => x.Host == server.Host && x.Port == server.Port))
				return;

			Servers.Add(new ConnectionInfo(server.Host, server.Port, server.Title ?? server.INN));
		}

		protected virtual void OnPropertyChanged(string propertyName = null)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
