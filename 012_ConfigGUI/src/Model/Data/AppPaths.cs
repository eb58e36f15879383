/*
 * Fixes where the settings JSON lives, inside the machine-wide common application data folder, and
 * holds the configuration in memory. DataModel loads the file when it is constructed. A missing,
 * blank or unreadable file, or one that deserializes to null, is replaced by a default
 * configuration with one local server, and that default is written back. Save serializes the
 * current Data to the same AppPaths.Settings path that loading reads.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using TelreRex.Analytics.SDK;
namespace ConfigGUI.Model.Data;

public static class AppPaths
{
    public static readonly string SettingsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Torlarex", "Analytics");
    public static readonly string Settings = Path.Combine(SettingsFolder, "setup_config.json");
    /// <summary>
    /// Runs once before AppPaths is first used, after the field initializers, so the folder exists
    /// before Settings is read or written. Directory.CreateDirectory also creates any missing
    /// parent folders.
    /// </summary>
    static AppPaths()
    {
        if (!Directory.Exists(SettingsFolder)) Directory.CreateDirectory(SettingsFolder);
    }
}

public sealed class DataModel
{
    public Data Data { get; private set; }
    /// <summary>
    /// After construction, Data holds either the file's contents or the default configuration.
    /// </summary>
    public DataModel()
    {
        LoadConfig();
   }

    /// <summary>
    /// Returns false when the file cannot be written; the in-memory Data then remains the only
    /// copy.
    /// </summary>
    public bool Save()
    {
        var fileName = AppPaths.Settings;
        // Serialization runs outside the try block. Only errors from writing the file become
        // false; an exception from Serialize reaches the caller.
        var serializeObject = ConfigGUI.Services.SerializeService.Serialize(Data);

        try
        {
            File.WriteAllText(fileName, serializeObject);
            return true;
        }
        catch(Exception)
        {
            return false;
        }
    }

    public void LoadConfig() 
    {
        var fileName = AppPaths.Settings;

        try
        {
            // Each failure throws a bare Exception, so a missing file, blank text, a read error
            // and a null result all end up in the same fallback in the catch.
            if (!File.Exists(fileName)) throw new Exception();
            var json =File.ReadAllText(fileName);
            if (string.IsNullOrWhiteSpace(json)) throw new Exception();
            Data = ConfigGUI.Services.SerializeService.Deserialize<Data>(json);
            if(Data==null) throw new Exception();

        }
        catch(Exception)
        {
            // The default is built first and then saved, so the next start finds a file. Save's
            // result is ignored: if the write fails, the default exists only in memory and the
            // fallback runs again on the next load.
            CreateDefaultConfig();
            Save();
        }
    }

    private void CreateDefaultConfig()
    {
        // The default server is active, on localhost port 5000, with IsArm off.
        var analyticsServer = new AnalyticsServer
        {
            IsActive = true,
            Data = new ServerData
            {
                Host = "localhost",
                IsArm = false,
                Port = 5000,
                Name = "Локальный сервер",
                Login = "admin",
                Password = "admin"
            }
        };

        // Only Servers is set here; every other member of Data keeps what the Data type's own
        // initialization gives it.
        Data = new Data
        {
            Servers = new ObservableCollection<AnalyticsServer> { analyticsServer }
        };
    }
}   
