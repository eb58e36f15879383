/*
 * Exports the active server's configuration as JSON to the file at Model.FilePath.
 * OnModelInitalized lists every channel of the active server as selected. StartAsync then reads
 * each selected channel, plus each settings section chosen by the Is...Selected flags, from the
 * HTTP service. It gathers them into one ServerConfigDTO, serializes it with the SDK's JSON
 * settings and writes the file. Any failing read or a failed serialization stops the export with a
 * message before the file is written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using ConfigGUI.Model.Data;
using ConfigGUI.View;
using ConfigGUI.ViewModel.Base;
using Newtonsoft.Json;
using TelreRex.Analytics.Core;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;

namespace ConfigGUI.ViewModel;

public class ExportConfigurationViewModel(AnalyticServiceHttp httpService)
    : ImportExportConfigurationViewModelBase<ExportConfigurationView>(httpService)
{
    protected override void OnModelInitalized()
    {
        base.OnModelInitalized();
        var data = Model.Data.Data.ActiveServer.Data;

        foreach (var channel in data.AnalyticsChannels)
        {
            // Channels start out selected and are identified by Index, which StartAsync uses both
            // for the request and as the dictionary key.
            ChannelsSelections.Add(new SelectableObjectWrapper(channel.Name, channel.Index){IsSelected = true});
        }
    }

    protected override async Task StartAsync()
    {
        // IsProcessing is set through the dispatcher. The disposable below queues the reset when
        // the method leaves by any path, including each early return.
        Dispatcher.BeginInvoke(() => IsProcessing = true);
        using var finally_ = new DisposableToken(() => Dispatcher.BeginInvoke(() => IsProcessing = false));
                
        // Keyed by channel index. Unselected channels are left out of the export entirely.
        var channels = new Dictionary<int, Channel>(ChannelsSelections.Count);
        foreach (var wrapper in ChannelsSelections)
        {
            if (!wrapper.IsSelected)
                continue;
            try
            {
                var channel = await _httpService.Channels.GetAnalyticsChannelAsync(wrapper.Index, LifeTime.Token);
                channels[wrapper.Index] = channel;
            }
            catch (Exception ex)
            {
                // A single unreadable channel aborts the whole export before anything is written.
                AddMessage($"Ошибка чтения настроек канала '{wrapper.Title}': " + ex.Message);
                return;
            }
        }

        ServerConfigDTO serverConfig = new ServerConfigDTO
        {
            Channels = channels
        };

        // Optional sections are read only when their flag is set. An unselected section is never
        // assigned on the DTO.
        if (IsUsersSelected)
        {
            try
            {
                serverConfig.Access = await _httpService.Access.GetAccessSettingsAsync(LifeTime.Token);
            }
            catch (Exception ex)
            {
                AddMessage("Ошибка чтения настроек пользователей: " + ex.Message);
                return;
            }
        }

        if (IsStorageSettingsSelected)
        {
            StorageSettings storageSettings;
            try
            {
                storageSettings = await _httpService.Storage.GetStorageSettingsAsync(LifeTime.Token);
            }
            catch (Exception ex)
            {
                AddMessage("Ошибка чтения настроек хранилища: " + ex.Message);
                return;
            }

            serverConfig.Storage = storageSettings;
        }

        if (IsServerNameSelected)
        {
            ServerInfo serverInfo;
            try
            {
                serverInfo = await _httpService.Server.GetServerInfoAsync(LifeTime.Token);
            }
            catch (Exception ex)
            {
                AddMessage("Ошибка чтения настроек сервера: " + ex.Message);
                return;
            }

            serverConfig.Name = serverInfo.Name;
        }

        // The four integration reads run in order, and the first failure stops the export,
        // discarding the ones already read.
        if (IsIntegrationSettingsSelected)
        {
            try
            {
                serverConfig.AlprCoreLicenseServerConfiguration = await _httpService.Integrations.GetAlprCoreLicenseServerConfigurationAsync(LifeTime.Token);
            }
            catch (Exception ex)
            {
                AddMessage("Ошибка чтения настроек сервера лицензий детекторов AlprCore: " + ex.Message);
                return;
            }
            
            try
            {
                serverConfig.KafkaConfiguration = await _httpService.Integrations.GetKafkaConfigurationAsync(LifeTime.Token);
            }
            catch (Exception ex)
            {
                AddMessage("Ошибка чтения настроек интеграционной платформы: " + ex.Message);
                return;
            }

            try
            {
                serverConfig.LicenseServerConfiguration = await _httpService.Integrations.GetLicenseServerConfigurationAsync(LifeTime.Token);
            }
            catch (Exception ex)
            {
                AddMessage("Ошибка чтения настроек сервера лицензий: " + ex.Message);
                return;
            }

            try
            {
                serverConfig.ParsecSettings = await _httpService.Integrations.GetParsecSettingsAsync(LifeTime.Token);
            }
            catch (Exception ex)
            {
                AddMessage("Ошибка чтения настроек Parsec: " + ex.Message);
                return;
            }
        }

        // Uses the SDK's serializer settings with indented output.
        var jsonSerializerSettings = SdkJsonSettings.Create();
        string content;
        try
        {
            content = JsonConvert.SerializeObject(serverConfig, Formatting.Indented, settings:  jsonSerializerSettings);
        }
        catch (Exception ex)
        {
            AddMessage("Ошибка сериализации конфигурации: " + ex.Message);
            return;
        }

        try
        {
            // LifeTime.Token is passed here as it is to every request. A failed write is reported
            // without returning, and its message keeps the success text below from being added.
            await File.WriteAllTextAsync(Model.FilePath, content, Encoding.UTF8, LifeTime.Token);
        }
        catch (Exception ex)
        {
            AddMessage("Ошибка записи конфигурации в файл: " + ex.Message);
        }

        // The success message appears only when Messages is empty, which excludes both the write
        // failure above and any other message already in the list.
        if (Messages.Count == 0) 
            AddMessage("Экспорт успешно завершён.");
    }
}
