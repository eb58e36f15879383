/*
 * Imports a server configuration from a JSON file into the active analytics server over HTTP. Once
 * the model is initialized, ReadFile deserializes the file into a ServerConfigDTO, lists its
 * channels as preselected wrappers and enables and preselects each settings section that the file
 * contains. StartAsync then applies the selected sections one after another. The import methods
 * report failures through a callback that fills a shared message list, and CalcLists decides which
 * channel indexes are deleted, updated or created for the chosen strategy. Back uses the error
 * flag left by the last import to choose where to navigate.
 */
using ConfigGUI.Model.Data;
using ConfigGUI.View;
using JetBrains.Annotations;
using Newtonsoft.Json;
using TelreRex.Analytics.Core;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using AccessSettings = TelreRex.Analytics.SDK.AccessSettings;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace ConfigGUI.ViewModel;

/// <summary>
/// ConfigDTO для сериализации/десериализации да json 
/// </summary>
public class ServerConfigDTO
{
	/// <summary>
	/// Настройки доступа
	/// </summary>
	[CanBeNull] public AccessSettings Access { get; set; }

	/// <summary>
	/// Словарь настроек каналов
	/// </summary>
	public IReadOnlyDictionary<int, Channel> Channels { get; set; } = new Dictionary<int, Channel>();

	/// <summary>
	/// Настройки хранилища
	/// </summary>
	[CanBeNull] public StorageSettings Storage { get; set; }

	/// <summary>
	/// Название сервера
	/// </summary>
	[CanBeNull] public string Name { set; get; }

	/// <summary>
	/// Конфигурация сервера лицензий детекторов AlprCore
	/// </summary>
	[CanBeNull] public AlprCoreLicenseServerConfiguration AlprCoreLicenseServerConfiguration { set; get; }

	/// <summary>
	/// Конфигурация интеграционной платформы
	/// </summary>
	[CanBeNull] public KafkaConfiguration KafkaConfiguration { set; get; }

	/// <summary>
	/// Конфигурация сервера лицензий
	/// </summary>
	[CanBeNull] public LicenseServerConfiguration LicenseServerConfiguration { set; get; }

	/// <summary>
	/// Настройки Parsec
	/// </summary>
	[CanBeNull] public ParsecSettings ParsecSettings { set; get; }
}

/// <summary>
/// ViewModel диалога импорта конфигурационного файла
/// </summary>
public class ImportConfigurationViewModel : ImportExportConfigurationViewModelBase<ImportConfigurationView>
{
	/// <summary>
	/// Set to Replace in the constructor; CalcLists reads it to decide which channels are removed,
	/// replaced or appended.
	/// </summary>
	private ChannelsImportStrategy _channelsImportStrategy;

	private bool _isUsersAccessible;

	private bool _isStorageSettingsAccessible;

	private bool _isServerNameAccessible;

	private bool _isIntegrationSettingsAccessible;

	/// <summary>
	/// Объект DTO, содержащий данные из файла
	/// </summary>
	private ServerConfigDTO _serverConfig;

	/// <summary>
	/// Starts empty, so CanStart stays false while users are selected until a password is entered.
	/// </summary>
	private string _usersDefaultPassword = string.Empty;

	/// <summary>
	/// Written by StartAsync and read by Back.
	/// </summary>
	private bool _hadImportErrors;

	/// <summary>
	/// Стратегия сохранения настроек каналов
	/// </summary>
	public ChannelsImportStrategy ChannelsImportStrategy
	{
		get => _channelsImportStrategy;
		set => RaisePropertyChanged(ref _channelsImportStrategy, value);
	}

	/// <summary>
	/// Есть ли настройки пользователей в файле
	/// </summary>
	public bool IsUsersAccessible
	{
		get => _isUsersAccessible;
		set => RaisePropertyChanged(ref _isUsersAccessible, value);
	}

	/// <summary>
	/// Есть ли настройки хранилища в файле
	/// </summary>
	public bool IsStorageSettingsAccessible
	{
		get => _isStorageSettingsAccessible;
		set => RaisePropertyChanged(ref _isStorageSettingsAccessible, value);
	}
	
	/// <summary>
	/// Есть ли Название сервера в файле
	/// </summary>
	public bool IsServerNameAccessible
	{
		get => _isServerNameAccessible;
		set => RaisePropertyChanged(ref _isServerNameAccessible, value);
	}
	
	/// <summary>
	/// Есть ли настройки интеграции в файле
	/// </summary>
	public bool IsIntegrationSettingsAccessible
	{
		get => _isIntegrationSettingsAccessible;
		set => RaisePropertyChanged(ref _isIntegrationSettingsAccessible, value);
	}

	/// <summary>
	/// Пароль по умолчанию для всех пользователей
	/// </summary>
	public string UsersDefaultPassword
	{
		get => _usersDefaultPassword;
		set => RaisePropertyChanged(ref _usersDefaultPassword, value);
	}

	/// <summary>
	/// Создание модели диалога импорта конфигурации
	/// </summary>
	/// <param name="httpService">Клиент для доступа к api</param>
	public ImportConfigurationViewModel(AnalyticServiceHttp httpService) : base(httpService)
	{
		ChannelsImportStrategy = ChannelsImportStrategy.Replace;
	}

	/// <summary>
	/// Обработка события загрузки вьюшки
	/// </summary>
	protected override void OnModelInitalized()
	{
		base.OnModelInitalized();
		// ReadFile is queued from a pool thread onto the dispatcher, so it runs on the UI thread
		// where ChannelsSelections and the section flags are changed; the returned task is not
		// awaited, and read or parse failures are shown through AddMessage.
		Task.Run(() => Dispatcher.Invoke(ReadFile));
	}

	/// <inheritdoc />
	protected override bool CanStart()
	{
		// The password is required only when the users section is selected: users selected with an
		// empty password gives false, and users not selected skips the check.
		return base.CanStart() && (!IsUsersSelected || !string.IsNullOrEmpty(UsersDefaultPassword));
	}

	/// <inheritdoc />
	public override string this[string columnName]
	{
		get
		{
			switch (columnName)
			{
				case nameof(UsersDefaultPassword):
					// The returned text is the validation error bound to the password field; an
					// empty password yields it.
					if (string.IsNullOrEmpty(UsersDefaultPassword)) { return "Строка не может быть пустой"; }

					break;
			}

			// Columns not handled here fall back to the base validation.
			return base[columnName];
		}
	}
	/// <summary>
	/// Чтение файла с настройками
	/// </summary>
	private async Task ReadFile()
	{
		Dispatcher.BeginInvoke(() => IsProcessing = true);
		// The token resets IsProcessing on every exit from the block, including each early return
		// after an error.
		using var finally_ = new DisposableToken(() => Dispatcher.BeginInvoke(() => IsProcessing = false));
		{
			string content;
			try
			{
				content = await File.ReadAllTextAsync(Model.FilePath, Encoding.UTF8, LifeTime.Token);
			}
			catch (Exception ex)
			{
				AddMessage("Ошибка чтения конфигурации из файла: " + ex.Message);
				return;
			}

			var jsonSerializerSettings = SdkJsonSettings.Create();
			try
			{
				_serverConfig = JsonConvert.DeserializeObject<ServerConfigDTO>(content, jsonSerializerSettings);
			}
			catch (Exception ex)
			{
				AddMessage("Ошибка десериализации конфигурации: " + ex.Message);
				return;
			}

			// Newtonsoft returns null without throwing for content such as the literal null, so
			// this case is reported separately.
			if (_serverConfig is null)
			{
				AddMessage("Ошибка десериализации конфигурации");
				return;
			}
			
			// Each dictionary key becomes the wrapper Index that CalcLists later compares with
			// server channel indexes; every channel starts selected.
			foreach (var channel in _serverConfig.Channels)
			{
				ChannelsSelections.Add(new SelectableObjectWrapper(channel.Value.Name, channel.Key)
				{
					IsSelected = true
				});
			}

			bool avaliable;
			// Each section is both marked available and preselected exactly when the file contains
			// it.
			IsUsersAccessible = IsUsersSelected = avaliable = _serverConfig.Access is not null;
			IsStorageSettingsAccessible = IsStorageSettingsSelected = avaliable = _serverConfig.Storage is not null;
			IsServerNameAccessible = IsServerNameSelected = avaliable = !string.IsNullOrEmpty(_serverConfig.Name);
			
			// Integration settings count as present when any one of the four configurations is
			// non-null.
			IsIntegrationSettingsSelected = IsIntegrationSettingsAccessible = _serverConfig.AlprCoreLicenseServerConfiguration != null || _serverConfig.KafkaConfiguration != null || _serverConfig.LicenseServerConfiguration != null || _serverConfig.ParsecSettings != null; 
		}
	}

	/// <summary>
	/// Реализация импорта настроек
	/// </summary>
	protected override async Task StartAsync()
	{
		// Nothing is imported when ReadFile failed and left the DTO null.
		if (_serverConfig is null) return;

		_hadImportErrors = false;

		Dispatcher.BeginInvoke(() => IsProcessing = true);
		using var finally_ = new DisposableToken(() => Dispatcher.BeginInvoke(() => IsProcessing = false));
		{
			List<string> messages = new();

			// The active server's cached data supplies the channel indexes that exist before the
			// import.
			ServerData serverData = Model.Data.Data.ActiveServer.Data;

			// Sections run sequentially in this order, each awaited; a failure in one only adds a
			// message and does not stop the later sections.
			if (IsAnySelected)
				await ImportChannels(serverData.AnalyticsChannels, _serverConfig.Channels, messages.Add);
			if (IsUsersSelected && _serverConfig.Access is not null)
				await ImportUsers(_serverConfig.Access, messages.Add);
			if (IsStorageSettingsSelected && _serverConfig.Storage is not null)
				await ImportStorageSettings(_serverConfig.Storage, messages.Add);
			if (IsServerNameSelected && !string.IsNullOrEmpty(_serverConfig.Name))			
				await ImportServerNameSettings(_serverConfig.Name, messages.Add);
			if (IsIntegrationSettingsSelected)
				await ImportIntegrationSettings(_serverConfig.AlprCoreLicenseServerConfiguration, _serverConfig.KafkaConfiguration, _serverConfig.LicenseServerConfiguration, _serverConfig.ParsecSettings, messages.Add);

			// Only the error callbacks add to the list, so any message means a failure; the
			// success text is added only when the list is empty.
			if (messages.Count > 0)
				_hadImportErrors = true;
			else
				messages.Add("Импорт успешно завершён.");

			AddMessages(messages);
		}
	}

	protected override void Back()
	{
		// After errors the dialog goes back normally, otherwise it goes straight to server
		// management.
		if (_hadImportErrors)
		{
			base.Back();
		}
		else
		{
			NavigationManager.NavigateTo<ManageServers, ManageServersViewModel, DataModel>(Model.Data, View, navigatedBy: this);
		}
	}

	private async Task ImportChannels(AnalyticsChannel[] actualChannels,
		IReadOnlyDictionary<int, Channel> importingChannels, Action<string> onError)
	{
		CalcLists(ChannelsSelections, ChannelsImportStrategy,
			actualChannels.Select(c => c.Index).ToArray(),
			out var toRemove, out var toReplace, out var toAppend);
		
		// Deletions run before updates and creations, so with RemoveExisted the server's channels
		// are removed before the selected ones are created again.
		foreach (var i in toRemove)
		{
			try
			{
				await _httpService.Channels.DeleteAnalyticsChannelAsync(i, LifeTime.Token);
			}
			catch (Exception ex)
			{
				// If no server channel has this index, the name lookup gives null and the message
				// shows an empty name.
				onError.Invoke($"Ошибка удаления канала №{i} '{actualChannels.FirstOrDefault(c => c.Index == i)?.Name}': {ex.Message}");
			}
		}

		foreach (var i in toReplace)
		{
			// A selected index that is missing from the file's dictionary produces an error
			// message instead of an update.
			if (importingChannels.TryGetValue(i, out var channelCfg))
			{
				try
				{
					await _httpService.Channels.UpdateAnalyticsChannelAsync(i, channelCfg, LifeTime.Token);
				}
				catch (Exception ex)
				{
					onError.Invoke($"Ошибка задания настроек канала №{i} '{channelCfg.Name}': {ex.Message}");
				}
			}
			else
			{
				onError.Invoke($"Ошибка задания настроек канала №{i}': Канала нет в списке");
			}
		}

		foreach (var i in toAppend)
		{
			if (importingChannels.TryGetValue(i, out var channelCfg))
			{
				try
				{
					// The create call receives only the configuration; the index i is used only in
					// the error text.
					await _httpService.Channels.CreateAnalyticsChannelAsync(channelCfg, LifeTime.Token);
				}
				catch (Exception ex)
				{
					onError.Invoke($"Ошибка добавления канала №{i} '{channelCfg.Name}': {ex.Message}");
				}
			}
			else
			{
				onError.Invoke($"Ошибка добавления канала №{i}': Канала нет в списке");
			}
		}
	}

	/// <summary>
	/// Подсчёт списков действий над каналами
	/// </summary>
	/// <param name="channelsSelections">Выбранные каналы для работы</param>
	/// <param name="channelsImportStrategy">Стратегия импорта настроек</param>
	/// <param name="actualChannelsIndexes">Индексы каналов на сервере</param>
	///<param name="toRemove">Список индексов каналов к удалению</param>
	///<param name="toReplace">Список индексов каналов к изменению</param>
	///<param name="toAppend">Список индексов каналов к добавлению</param>
	public static void CalcLists(IReadOnlyList<SelectableObjectWrapper> channelsSelections,
		ChannelsImportStrategy channelsImportStrategy,
		int[] actualChannelsIndexes, out List<int> toRemove,
		out List<int> toReplace, out List<int> toAppend)
	{
		toRemove = new List<int>();
		toReplace = new List<int>();
		toAppend = new List<int>();

		// Example with server channels 1 and 2 and selected file channels 2 and 3: RemoveExisted
		// removes 1 and 2 and appends 2 and 3; Replace replaces 2 and appends 3; Append appends 2
		// and 3.
		if (channelsImportStrategy == ChannelsImportStrategy.RemoveExisted)
		{
			toRemove.AddRange(actualChannelsIndexes);

			for (int i = 0; i < channelsSelections.Count; i++)
			{
				if (channelsSelections[i].IsSelected)
					toAppend.Add(channelsSelections[i].Index);
			}
		}
		else
		{
			for (int i = 0; i < channelsSelections.Count; ++i)
			{
				var channel = channelsSelections[i];

				// Unselected channels are ignored by Replace and Append alike, so the server keeps
				// its version of them.
				if (!channel.IsSelected)
					continue;

				// Under Append a selected channel is always appended, even when its index already
				// exists on the server.
				if (!actualChannelsIndexes.Contains(channel.Index) || channelsImportStrategy == ChannelsImportStrategy.Append)
					toAppend.Add(channelsSelections[i].Index);
				else
					toReplace.Add(channelsSelections[i].Index);
			}
		}
	}

	private async Task ImportUsers(AccessSettings importingAccessSettings, Action<string> onError)
	{
		// Stays null if reading fails; the write below is then skipped and only the read error is
		// reported.
		AccessSettings actualAccessSettings = null;
		try
		{
			actualAccessSettings = await _httpService.Access.GetAccessSettingsAsync(LifeTime.Token);
		}
		catch (Exception ex)
		{
			onError.Invoke("Ошибка чтения настроек пользователей: " + ex.Message);
		}

		if (actualAccessSettings != null)
		{
			// Only the user names come from the file: every imported user gets
			// UsersDefaultPassword, and the other fields of the server's current access settings
			// are kept.
			actualAccessSettings.Admins = importingAccessSettings.Admins
				.ToDictionary(pair => pair.Key, _ => UsersDefaultPassword);
			actualAccessSettings.Operators = importingAccessSettings.Operators
				.ToDictionary(pair => pair.Key, _ => UsersDefaultPassword);
			actualAccessSettings.OperatorsDb = importingAccessSettings.OperatorsDb
				.ToDictionary(pair => pair.Key, _ => UsersDefaultPassword);
			actualAccessSettings.Users = importingAccessSettings.Users
				.ToDictionary(pair => pair.Key, _ => UsersDefaultPassword);

			try
			{
				// A false result is reported as an error just like an exception.
				bool success = await _httpService.Access.SetAccessSettingsAsync(actualAccessSettings, LifeTime.Token);
				if (!success)
					onError.Invoke("Ошибка записи настроек пользователей");
			}
			catch (Exception ex)
			{
				onError.Invoke("Ошибка записи настроек пользователей: " + ex.Message);
			}
		}
	}

	private async Task ImportStorageSettings(StorageSettings importingStorageSettings, Action<string> onError)
	{
		try
		{
			await _httpService.Storage.UpdateStorageSettingsAsync(importingStorageSettings, LifeTime.Token);
		}
		catch (Exception ex)
		{
			onError.Invoke("Ошибка записи настроек хранилища: " + ex.Message);
		}
	}

	private async Task ImportServerNameSettings(string serverName, Action<string> onError)
	{
		// Only Name is set in the ServerInfo sent to the server.
		var serverInfo = new ServerInfo() { Name = serverName };
		try
		{
			await _httpService.Server.UpdateServerInfoAsync(serverInfo, LifeTime.Token);
		}
		catch (Exception ex)
		{
			onError.Invoke("Ошибка записи настроек сервера: " + ex.Message);
		}
	}

	private async Task ImportIntegrationSettings(AlprCoreLicenseServerConfiguration alprCoreLicenseServerConfiguration, KafkaConfiguration kafkaConfiguration, LicenseServerConfiguration licenseServerConfiguration, ParsecSettings parsecSettings, Action<string> onError)
	{
		try
		{
			// Each of the four configurations is written in its own try block, so one failing
			// update does not skip the rest; null configurations are not sent.
			if (alprCoreLicenseServerConfiguration != null)
				await _httpService.Integrations.UpdateAlprCoreLicenseServerConfigurationAsync(alprCoreLicenseServerConfiguration, LifeTime.Token);
		}
		catch (Exception ex)
		{
			onError.Invoke("Ошибка записи настроек сервера лицензий детекторов AlprCore: " + ex.Message);
		}

		try
		{
			if (kafkaConfiguration != null)
				await _httpService.Integrations.UpdateKafkaConfigurationAsync(kafkaConfiguration, LifeTime.Token);
		}
		catch (Exception ex)
		{
			onError.Invoke("Ошибка записи настроек интеграционной платформы: " + ex.Message);
		}

		try
		{
			if (licenseServerConfiguration != null)
			await _httpService.Integrations.UpdateLicenseServerConfigurationAsync(licenseServerConfiguration, LifeTime.Token);
		}
		catch (Exception ex)
		{
			onError.Invoke("Ошибка записи настроек сервера лицензий: " + ex.Message);
		}

		try
		{
			if (parsecSettings != null)
			await _httpService.Integrations.UpdateParsecSettingsAsync(parsecSettings, LifeTime.Token);
		}
		catch (Exception ex)
		{
			onError.Invoke("Ошибка записи настроек Parsec: " + ex.Message);
		}
	}
}
