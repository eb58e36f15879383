/*
 * Keeps the active migration id in a gzip-compressed JSON file so that it survives restarts. The
 * constructor loads the file, an enable request writes it and a disable request deletes it.
 * IsActivated and ActiveMigrationId read the in-memory copy, which is null when the file is absent
 * or unreadable. The _isRequest flag also refuses a second enable in the same process until a
 * disable clears it.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace TelreRex.Analytics.Core.Types.Migration;

public class ServiceMigrationManager : IServiceMigrationManager
{
    private bool _isRequest;
    private MigrationServerConfig _config;
    
    private readonly ILogger<ServiceMigrationManager> _logger;
    
    public bool IsActivated => !string.IsNullOrEmpty(ActiveMigrationId);

    public string ActiveMigrationId => _config?.MigrationId;
    
    public ServiceMigrationManager(ILogger<ServiceMigrationManager> logger)
    {
        _logger = logger;
        _config = ReadConfig();
    }
    
    public async Task<bool> RequestModeAsync(bool enable, string id)
    {
        if(enable)
            return await HandleEnableRequest(id);
        else
            return HandleDisableRequest();
    }

    private async Task<bool> HandleEnableRequest(string id)
    {
        // Enabling is refused while a request is pending, while a migration is already stored, or
        // for a blank id. Only a successful write marks the request as pending.
        if (_isRequest) return false;
        if (IsActivated) return false;
        if (string.IsNullOrWhiteSpace(id)) return false;
        
        bool wrote = await WriteConfig(id);
        if(!wrote) return false;
        
        _isRequest = true;
        
        return true;
    }

    private bool HandleDisableRequest()
    {
        if (!ClearConfig()) return false;
        _isRequest = false;
        return true;
    }

    private bool ClearConfig()
    {
        string fileConfigPath = Consts.GetMigrationConfigFilePath();

        try
        {
            // File.Delete doesn't throw for a missing file, so disabling with no stored migration
            // still succeeds. An IO or access error returns false and leaves both fields
            // unchanged.
            File.Delete(fileConfigPath);
            _config = null;
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }
    
    private async Task<bool> WriteConfig(string migrationId)
    {
        _config = new MigrationServerConfig(DateTime.UtcNow, migrationId);

        string json = JsonConvert.SerializeObject(_config);
        string fileConfigPath = Consts.GetMigrationConfigFilePath();

        try
        {
            byte[] dataAsBytes = Encoding.UTF8.GetBytes(json);
            // The streams are declared in this order so the gzip stream is disposed first,
            // flushing its final compressed block into the file before the file stream closes.
            await using FileStream stream = new FileStream(fileConfigPath, FileMode.Create);
            await using GZipStream gZipStream = new GZipStream(stream, CompressionMode.Compress);
            await gZipStream.WriteAsync(dataAsBytes);
            return true;
        }
        catch (Exception e)
        {
            _logger?.LogError(e, "Failure saving file to disk");
        }

        return false;
    }

    private MigrationServerConfig ReadConfig()
    {
        string fileConfigPath = Consts.GetMigrationConfigFilePath();
        try
        {
            // A missing file means no active migration. Any read, decompress or parse error is
            // logged and also yields null.
            if (!File.Exists(fileConfigPath)) return null;
            
            using FileStream stream = new FileStream(fileConfigPath, FileMode.Open);
            using GZipStream gZipStream = new GZipStream(stream, CompressionMode.Decompress);
            using MemoryStream memoryStream = new MemoryStream();
            gZipStream.CopyTo(memoryStream);
            
            byte[] decompressedData = memoryStream.ToArray();
            return JsonConvert.DeserializeObject<MigrationServerConfig>(Encoding.UTF8.GetString(decompressedData));
        }
        catch (Exception ex)
        {
            _logger?.LogError($"Error reading migration configuration: {ex}");
        }

        return null;
    }
    
    private record MigrationServerConfig(DateTime Timestamp, string MigrationId);
}
