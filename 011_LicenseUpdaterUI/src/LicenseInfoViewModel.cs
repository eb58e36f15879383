using System;
using System.Windows;

namespace LicenseUpdater.UI
{
	/// <summary>
	/// Сведения о лицензии сервера; их можно скопировать, чтобы передать поставщику.
	/// </summary>
	public class LicenseInfoViewModel
	{
		private readonly Action<string> _showMessage;

		public LicenseInfoViewModel(ServerDescription serverDescription, Action<string> showMessage)
		{
			ServerDescription = serverDescription;
			_showMessage = showMessage;
			CopyCommand = new RelayCommand(Copy);
		}

		public ServerDescription ServerDescription { get; }

		public RelayCommand GetBackCommand { get; set; }

		public RelayCommand CopyCommand { get; }

		private void Copy(object parameter)
		{
			var description = ServerDescription;
			try
			{
				Clipboard.SetText(string.Format("Сервер: {0}\r\nВерсия: {1}\r\nИНН: {2}\r\nНаклейка: {3}\r\nКлюч: {4}\r\nHPro: {5}\r\nВидеовходов: {6}",
					description.Name, description.Version, description.Inn, description.Sticker, description.RKey, description.HPro, description.VideoInputs));
				_showMessage("Сведения о лицензии скопированы в буфер обмена.");
			}
			catch (Exception ex)
			{
				_showMessage("Ошибка копирования в буфер обмена: " + ex.Message);
			}
		}
	}
}
