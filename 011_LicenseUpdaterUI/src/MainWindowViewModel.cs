/*
 * Drives the main window: it switches CurrentView between the server-choice screen and a
 * license-info screen, reads a server's license data, uploads a license file and can reboot the
 * server. The constructor starts server discovery through ShowFirstViewCommand, and the two
 * connection commands are handed to the choice screen, which calls ShowLicenseInfo or
 * ShowUpdateLicense with a ConnectionInfo. Each network operation opens its own UpdateConnection
 * as "root" with the entered password, under a token linked to a per-operation timeout and to
 * _lifetime, which Dispose cancels. Failures are turned into messages that go both to LogText and
 * to a message box, and IsAnswerAwaiting is true while a request is pending.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Microsoft.Win32;
using TelreRex;
using TelreRex.Discovery;

namespace LicenseUpdater.UI
{
	/// <summary>
	/// Класс, отвечающий за взаимодействие с пользователем.
	/// </summary>
	public class MainWindowViewModel : INotifyPropertyChanged, IDisposable
	{
		#region Properties / Indexers

		private string _logText;

		/// <summary>
		/// Accumulated log shown to the user; Log appends lines to it on the dispatcher thread.
		/// </summary>
		public string LogText
		{
			get { return _logText; }
			set { _logText = value; OnPropertyChanged("LogText"); }
		}

		private bool _isAnswerAwaiting;

		/// <summary>
		/// True while a server request is running; every path that sets it resets it in a finally
		/// block.
		/// </summary>
		public bool IsAnswerAwaiting
		{
			get { return _isAnswerAwaiting; }
			set { _isAnswerAwaiting = value; OnPropertyChanged("IsAnswerAwaiting"); }
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string propertyName = null)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		private object _currentView;

		public object CurrentView
		{
			get { return _currentView; }
			set { _currentView = value; OnPropertyChanged("CurrentView"); }
		}

		/// <summary>
		/// Each read builds a new command instance; the constructor reads it once to hand it to the
		/// choice screen.
		/// </summary>
		public RelayCommand<ConnectionInfo> GetLicenseInfoCommand
		{
			get
			{
				return new RelayCommand<ConnectionInfo>(ShowLicenseInfo);
			}
		}

		public RelayCommand<ConnectionInfo> UpdateLicenseCommand
		{
			get
			{
				return new RelayCommand<ConnectionInfo>(ShowUpdateLicense);
			}
		}

		public RelayCommand ShowFirstViewCommand
		{
			get
			{
				return new RelayCommand(ShowFirstView);
			}
		}

		#endregion

		#region Constructor

		public MainWindowViewModel(MainWindow view)
		{
			_view = view;

			// The dispatcher of the constructing thread, which is the window's UI thread because
			// MainWindow creates this object; Log posts to it.
			_dispatcher = Dispatcher.CurrentDispatcher;
			_lifetime = new CancellationTokenSource();
			_discovery = new TelreRexServerDiscovery();

			// The choice screen is kept for the whole window lifetime so that returning to it
			// through ShowFirstView reuses the same instance.
			_choiceServerViewModel = new ChoiceServerViewModel()
			{
				GetLicenseInfoCommand = GetLicenseInfoCommand,
				UpdateLicenseCommand = UpdateLicenseCommand
			};

			// Runs last, after _discovery, _lifetime and _choiceServerViewModel exist, because
			// ShowFirstView needs all three.
			ShowFirstViewCommand.Execute(null);
		}

		#endregion

		#region Auxiliary functions

		/// <summary>
		/// Cancel comes before disposal so that running operations linked to _lifetime and the
		/// discovery stop before their resources are released.
		/// </summary>
		public void Dispose()
		{
			_lifetime.Cancel();
			_discovery.Dispose();
			_lifetime.Dispose();
		}

		/// <summary>
		/// Also used as the back command of the license-info screen, so discovery is restarted each
		/// time the user returns here.
		/// </summary>
		private void ShowFirstView(object parameter)
		{
			CurrentView = _choiceServerViewModel;
			_choiceServerViewModel.StartServersDiscovery(_discovery, _lifetime.Token);
		}

		/// <summary>
		/// Async void command handler: every exception from the request is caught here, because
		/// nothing awaits this method.
		/// </summary>
		private async void ShowLicenseInfo(ConnectionInfo connectionInfo)
		{
			if (connectionInfo == null)
				return;

			IsAnswerAwaiting = true;

			// Assigned only on the success path; each catch returns, so the checks below run only
			// after a successful read.
			ServerDescription serverDescription;
			try
			{
				serverDescription = await GetLicenseInfoAsync(connectionInfo);
			}
			catch (UnauthorizedAccessException)
			{
				string errorText = string.Format(@"Ошибка подключения к серверу: ""{0}:{1}"": Неверный пароль", connectionInfo.Host, connectionInfo.Port);
				Log(errorText);
				ShowMessage(errorText);
				return;
			}
			catch (TaskCanceledException)
			{
				string errorText = string.Format("Ошибка обновления лицензии на сервере {0}:{1}: сервер не отвечает",
					connectionInfo.Host, connectionInfo.Port);
				Log(errorText);
				ShowMessage(errorText);
				return;
			}
			catch (Exception ex)
			{
				string errorText = string.Format(@"Ошибка подключения к серверу: ""{0}:{1}"": {2}", connectionInfo.Host, connectionInfo.Port, ex.Message);
				Log(errorText);
				ShowMessage(errorText);
				return;
			}
			finally
			{
				IsAnswerAwaiting = false;
			}

			// The version check is evaluated first; an empty RKey is rejected even on a supporting
			// version.
			if (!TelreRexServerFeatures.IsLicenseUpdateSupported(new DominationVersion(serverDescription.Version)) ||
				string.IsNullOrEmpty(serverDescription.RKey))
			{
				string errorText = string.Format("Сервер: \"{0}:{1}\" не поддерживает обновление лицензий.", connectionInfo.Host, connectionInfo.Port);
				Log(errorText);
				ShowMessage(errorText);
				return;
			}

			// Runs after the RKey null/empty check above, so here only the value "0" can fail it.
			if (!IsHaspPro(serverDescription.RKey))
			{
				string errorText = string.Format("Сервер {0}:{1} не поддерживает функцию удалённого добавления каналов", connectionInfo.Host, connectionInfo.Port);
				Log(errorText);
				ShowMessage(errorText);
				return;
			}

			LicenseInfoViewModel licenseInfoViewModel = new LicenseInfoViewModel(serverDescription, ShowMessage);
			CurrentView = licenseInfoViewModel;
			// The back command is set after the screen becomes current; it leads to ShowFirstView,
			// which restarts discovery.
			licenseInfoViewModel.GetBackCommand = ShowFirstViewCommand;
		}

		private void ShowMessage(string message)
		{
			MessageBox.Show(_view, message, "Domination. Обновление лицензии.");
		}

		private bool ShowYesNoQuestion(string message)
		{
			MessageBoxResult result = MessageBox.Show(_view, message, "Domination. Обновление лицензии.", MessageBoxButton.YesNo);
			return result == MessageBoxResult.Yes;
		}

		/// <summary>
		/// Connects, copies the server's identification fields into a ServerDescription and closes,
		/// within 8 seconds or until the window closes.
		/// </summary>
		private async Task<ServerDescription> GetLicenseInfoAsync(ConnectionInfo connectionInfo)
		{
			var connection = new UpdateConnection(connectionInfo.Host, connectionInfo.Port, new NetworkCredential("root", connectionInfo.Password));

			// The linked source cancels when either the per-operation timer fires or _lifetime is
			// cancelled by Dispose.
			using (var operationCancellation = new CancellationTokenSource(GetLicenseTimeout))
			using (var cancellation = CancellationTokenSource.CreateLinkedTokenSource(operationCancellation.Token, _lifetime.Token))
			{
				await connection.ConnectAsync(cancellation.Token);
				connection.Close();
				return new ServerDescription
				{
					Inn = connection.Inn,
					Version = connection.Version,
					Sticker = connection.Sticker,
					RKey = connection.RKey,
					HPro = connection.HPro,
					VideoInputs = connection.VideoInputs,
					Name = connection.Name,
				};
			}
		}

		/// <summary>
		/// Order of steps: pick a file, read it, decode it locally, and only then contact the
		/// server, so file errors never open a connection or set IsAnswerAwaiting.
		/// </summary>
		private async void ShowUpdateLicense(ConnectionInfo connectionInfo)
		{
			if (connectionInfo == null)
				return;

			OpenFileDialog openFileDialog = new OpenFileDialog
			{
				Title = "Выберите файл лицензии"
			};

			bool? dialogResult = openFileDialog.ShowDialog(_view);
			if (!dialogResult.Value || string.IsNullOrEmpty(openFileDialog.FileName))
				return;

			string licenseContainerText;
			try
			{
				licenseContainerText = System.IO.File.ReadAllText(openFileDialog.FileName);
			}
			catch (Exception ex)
			{
				string errorText = @"Ошибка чтения файла: """ + openFileDialog.FileName + @""": " + ex.Message;
				Log(errorText);
				ShowMessage(errorText);
				return;
			}

			LicenseContainer licenseContainer;
			try
			{
				licenseContainer = LicenseContainer.Decode(licenseContainerText);
			}
			catch (Exception ex)
			{
				string errorText = @"Ошибка распаковки файла: """ + openFileDialog.FileName + @""": " + ex.Message;
				Log(errorText);
				ShowMessage(errorText);
				return;
			}

			// Set only after local decoding succeeds; the finally below clears it on every exit
			// from the upload attempt.
			IsAnswerAwaiting = true;

			try
			{
				await UpdateLicenseAsync(connectionInfo, licenseContainer);
			}
			catch (UnauthorizedAccessException)
			{
				string errorText = string.Format(@"Ошибка подключения к серверу: ""{0}:{1}"": Неверный пароль", connectionInfo.Host, connectionInfo.Port);
				Log(errorText);
				ShowMessage(errorText);
				return;
			}
			catch (TaskCanceledException)
			{
				string errorText = string.Format("Ошибка обновления лицензии на сервере {0}:{1}: сервер не отвечает",
					connectionInfo.Host, connectionInfo.Port);
				Log(errorText);
				ShowMessage(errorText);
				return;
			}
			catch(IncompatibleServerException)
			{
				string errorText = string.Format("Лицензия: \"{0}\" не соответствует серверу {1}:{2}",
					openFileDialog.FileName, connectionInfo.Host, connectionInfo.Port);
				Log(errorText);
				ShowMessage(errorText);
				return;
			}
			catch(FirmwareUpdateException)
			{
				string errorText = string.Format("Лицензия была загружена на сервер {0}:{1}, но сервер вернул ошибку.",
					connectionInfo.Host, connectionInfo.Port);
				Log(errorText);
				ShowMessage(errorText);
				return;
			}
			catch (Exception ex)
			{
				string errorText = string.Format("Ошибка обновления лицензии на сервере {0}:{1}: {2}",
					connectionInfo.Host, connectionInfo.Port, ex.Message);
				Log(errorText);
				ShowMessage(errorText);
				return;
			}
			finally
			{
				IsAnswerAwaiting = false;
			}

			// Reached only when the upload completed without exception; each catch above returns.
			Log(string.Format("Лицензия сервера {0}:{1} успешно обновлена.", connectionInfo.Host, connectionInfo.Port));

			// The reboot is optional and its failure is only reported; the license update is
			// already logged as done.
			if (ShowYesNoQuestion("Лицензия успешно обновлена. Перезагрузить сервер?"))
			{
				IsAnswerAwaiting = true;
				try
				{
					await Reboot(connectionInfo);
				}
				catch (Exception ex)
				{
					string errorText = string.Format("Ошибка перезапуска сервера {0}:{1}: {2}",
						connectionInfo.Host, connectionInfo.Port, ex.Message);
					Log(errorText);
					ShowMessage(errorText);
				}
				finally
				{
					IsAnswerAwaiting = false;
				}
			}
		}

		/// <summary>
		/// Connects within 16 seconds, rebuilds the server's description from the connection and
		/// checks it against the license before uploading, so no license is sent to a non-matching
		/// server.
		/// </summary>
		private async Task UpdateLicenseAsync(ConnectionInfo connectionInfo, LicenseContainer licenseContainer)
		{
			var connection = new UpdateConnection(connectionInfo.Host, connectionInfo.Port, new NetworkCredential("root", connectionInfo.Password));

			using (var operationCancellation = new CancellationTokenSource(UpdateTimeout))
			using (var cancellation = CancellationTokenSource.CreateLinkedTokenSource(operationCancellation.Token, _lifetime.Token))
			{
				await connection.ConnectAsync(cancellation.Token);

				var serverDescription = new ServerDescription
				{
					Inn = connection.Inn,
					Version = connection.Version,
					Sticker = connection.Sticker,
					RKey = connection.RKey,
					HPro = connection.HPro,
					VideoInputs = connection.VideoInputs,
					Name = connection.Name
				};

				if (!serverDescription.IsCompatible(licenseContainer.ServerDescription))
					throw new IncompatibleServerException();

				await connection.UploadLicense(licenseContainer.License, cancellation.Token);
				connection.Close();
			}
		}

		/// <summary>
		/// Null or empty returns false and "0" returns false; any other value, for example "1",
		/// returns true.
		/// </summary>
		private static bool IsHaspPro(string rkey)
		{
			if (string.IsNullOrEmpty(rkey)) return false;
			return rkey != "0";
		}

		/// <summary>
		/// Connects, sends the reboot command, waits, then closes; the whole sequence is bounded by
		/// RebootTimeout or by window closing.
		/// </summary>
		private async Task Reboot(ConnectionInfo connectionInfo)
		{
			var connection = new UpdateConnection(connectionInfo.Host, connectionInfo.Port, new NetworkCredential("root", connectionInfo.Password));

			using (var operationCancellation = new CancellationTokenSource(RebootTimeout))
			using (var cancellation = CancellationTokenSource.CreateLinkedTokenSource(operationCancellation.Token, _lifetime.Token))
			{
				await connection.ConnectAsync(cancellation.Token);
				connection.RebootServer();
				await Task.Delay(250); // Пауза для надёжной отправки пакета.
				connection.Close();
			}
		}

		/// <summary>
		/// Posted asynchronously through the UI dispatcher so LogText changes happen on the thread
		/// that owns the bindings, whatever thread calls Log.
		/// </summary>
		private void Log(string text)
		{
			_dispatcher.BeginInvoke(new Action(() =>
			{
				LogText = LogText + text + Environment.NewLine;
			}));
		}

		#endregion

		#region Auxiliary fields/properties

		/// <summary>
		/// Per-operation limits: reading info and rebooting get 8 seconds, the upload gets 16.
		/// </summary>
		private static readonly TimeSpan GetLicenseTimeout = TimeSpan.FromSeconds(8);
		private static readonly TimeSpan UpdateTimeout = TimeSpan.FromSeconds(16);
		private static readonly TimeSpan RebootTimeout = TimeSpan.FromSeconds(8);
		/// <summary>
		/// Window-lifetime token: cancelled in Dispose and linked into every operation's token.
		/// </summary>
		private readonly CancellationTokenSource _lifetime;
		private readonly TelreRexServerDiscovery _discovery;
		private readonly Dispatcher _dispatcher;
		private readonly MainWindow _view;
		private ChoiceServerViewModel _choiceServerViewModel;

		#endregion
	}
}
