using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace TelreRex.Analytics.Core.Configuration;

/// <summary>
/// Keeps the server configuration in a JSON file: the channels by id, detector settings tagged
/// with their types. The licence snapshot and the storage section are handed in by the host. Each
/// accepted change is saved and then announced.
/// </summary>
public sealed class ConfigurationManager : IConfigurationManager
{
    private static readonly JsonSerializerSettings SerializerSettings = new()
    {
        TypeNameHandling = TypeNameHandling.Auto,
        Formatting = Formatting.Indented,
    };

    private readonly string _filePath;
    private readonly ILogger _logger;
    private readonly object _sync = new();

    public ConfigurationManager(string filePath, StorageConfiguration storage, ServerInformation serverInformation,
        ILogger<ConfigurationManager> logger)
    {
        _filePath = filePath ?? throw new ArgumentNullException(nameof(filePath));
        Storage = storage ?? new StorageConfiguration();
        ServerInformation = serverInformation ?? new ServerInformation();
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    public string ServerId => ServerInformation.ServerID;

    public ServerInformation ServerInformation { get; private set; }
    public event EventHandler ServerInformationChanged;

    public ServerConfig CurrentConfiguration { get; private set; } = new();
    public event EventHandler CurrentConfigurationChanged;

    public IReadOnlyDictionary<int, Channel> Channels => CurrentConfiguration.Channels;
    public event Action<IReadOnlyDictionary<int, Channel>> ChannelsChanged;

    public StorageConfiguration Storage { get; }
    public event Action<StorageConfiguration> StorageChanged;

    /// <summary>
    /// A missing file is an empty configuration; an unreadable one leaves the current configuration.
    /// </summary>
    public bool TryLoad()
    {
        try
        {
            var config = File.Exists(_filePath)
                ? Read(File.ReadAllText(_filePath))
                : new ServerConfig();
            Apply(config);
            return true;
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Configuration '{Path}' can't be read.", _filePath);
            return false;
        }
    }

    public bool TryUpdate(ServerConfig newConfiguration)
    {
        if (newConfiguration?.Channels == null)
            return false;
        try
        {
            var directory = Path.GetDirectoryName(Path.GetFullPath(_filePath));
            Directory.CreateDirectory(directory!);
            File.WriteAllText(_filePath, JsonConvert.SerializeObject(newConfiguration, SerializerSettings));
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Configuration '{Path}' can't be saved.", _filePath);
            return false;
        }
        Apply(newConfiguration);
        return true;
    }

    public void UpdateServerInformation(ServerInformation info)
    {
        if (info == null || info.Equals(ServerInformation))
            return;
        ServerInformation = info;
        ServerInformationChanged?.Invoke(this, EventArgs.Empty);
    }

    public ServerConfig GetCurrentConfigClone()
    {
        lock (_sync)
            return Read(JsonConvert.SerializeObject(CurrentConfiguration, SerializerSettings));
    }

    private static ServerConfig Read(string json) =>
        JsonConvert.DeserializeObject<ServerConfig>(json, SerializerSettings) ?? new ServerConfig();

    private void Apply(ServerConfig config)
    {
        lock (_sync)
            CurrentConfiguration = config;
        CurrentConfigurationChanged?.Invoke(this, EventArgs.Empty);
        ChannelsChanged?.Invoke(config.Channels);
    }
}
