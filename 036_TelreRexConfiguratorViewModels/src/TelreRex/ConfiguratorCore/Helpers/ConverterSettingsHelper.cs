/*
 * Converts camera connection settings to and from plain text made of Key=Value lines separated by
 * Environment.NewLine. The Serialize methods write a fixed set of keys from an ONVIF connection
 * point or from a channel's manual settings. The Apply methods parse such text into a dictionary
 * and set only the properties whose key is present and, for ints and bools, whose value parses.
 * Values round-trip because interpolated ints and bools read back through int.TryParse and
 * bool.TryParse.
 */
using TelreRex.Configurator.SDK.Models;
using TelreRex.Configurator.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TelreRex.ConfiguratorCore.Helpers;

public static class ConverterSettingsHelper
{
    /// <summary>
    /// This marker is written as Brand for an unknown base model, and the apply side passes a
    /// predicate that matches it.
    /// </summary>
    private const string IsUnknownName = "IsUnknown";

    /// <summary>
    /// Null input yields an empty string instead of throwing.
    /// </summary>
    internal static string SerializeOnvifConnectionPointSettings(IOnvifConnectionPointSettings connectionPointSettingsViewModel)
    {
        StringBuilder sb = new();
        if (connectionPointSettingsViewModel is null)
            return sb.ToString();
        sb.AppendLine($"IP={connectionPointSettingsViewModel.IP}");
        sb.AppendLine($"PortOnvif={connectionPointSettingsViewModel.PortOnvif}");
        sb.AppendLine($"Login={connectionPointSettingsViewModel.Login}");
        sb.AppendLine($"Password={connectionPointSettingsViewModel.Password}");
        return sb.ToString();
    }

    /// <summary>
    /// Null yields an empty string, but BaseModel is read without a check, so it must be set.
    /// </summary>
    internal static string SerializeChannelManualSettings(IChannelManualSettings? manualSettingsViewModel)
    {
        StringBuilder sb = new();
        if (manualSettingsViewModel is null)
            return sb.ToString();
        
        // For example, an unknown base model named X writes Brand=IsUnknown and BaseModel=X.
        string brandName = manualSettingsViewModel.BaseModel.IsUnknown ? IsUnknownName : manualSettingsViewModel.BaseModel.Brand;
        string baseModelName = manualSettingsViewModel.BaseModel.Name;

        sb.AppendLine($"Brand={brandName}")
            .AppendLine($"BaseModel={baseModelName}")
            .AppendLine($"UseMJpeg={manualSettingsViewModel.UseMJpeg}")
            .AppendLine($"Url1={manualSettingsViewModel.Url1}")
            .AppendLine($"IsSecondaryStreamEnabled={manualSettingsViewModel.IsSecondaryStreamEnabled}")
            .AppendLine($"Url2={manualSettingsViewModel.Url2}")
            .AppendLine($"PortRTSP={manualSettingsViewModel.PortRTSP}")
            .AppendLine($"UseTCP={manualSettingsViewModel.UseTCP}")
            .AppendLine($"PortForDetector={manualSettingsViewModel.PortForDetector}")
            .AppendLine($"PortForAudio={manualSettingsViewModel.PortForAudio}")
            .AppendLine($"Timeout={manualSettingsViewModel.Timeout}")
            .AppendLine($"IsAudioEnabled={manualSettingsViewModel.IsAudioEnabled}")
            .AppendLine($"IsPTZEnabled={manualSettingsViewModel.IsPTZEnabled}")
            .AppendLine($"IsBidirectionalAudioEnabled={manualSettingsViewModel.IsBidirectionalAudioEnabled}")
            .AppendLine($"NumInPins={manualSettingsViewModel.NumInPins}")
            .AppendLine($"NumOutPins={manualSettingsViewModel.NumOutPins}");

        return sb.ToString();
    }

    /// <summary>
    /// A missing key, or an int or bool that fails to parse, leaves that property unchanged, so
    /// partial text updates only what it contains.
    /// </summary>
    internal static void ApplyChannelManualSettings(string settingsText, ChannelManualSettingsViewModel manualSettingsViewModel)
    {
        var settings = new Dictionary<string, string>();

        // RemoveEmptyEntries drops blank lines and the empty piece after a trailing newline, while
        // other line separators leave the text as one line.
        string[] lines = settingsText.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        foreach (string line in lines)
        {
            var parts = line.Split('=');
            // Lines without '=' are skipped. Rejoining everything after the first '=' keeps values
            // that contain '=': Url1=a=b splits into [Url1, a, b] and is stored as a=b.
            if (parts.Length >= 2)
            {
                string settingName = parts.First();
                string settingValue = string.Join("=", parts.Skip(1));
                // The indexer overwrites, so a duplicated key keeps its last value rather than
                // throwing.
                settings[settingName] = settingValue;
            }
        }

        // A model is selected only when both Brand and BaseModel are present, and the predicate
        // identifies the IsUnknown marker.
        if (settings.TryGetValue("Brand", out string? brand) && settings.TryGetValue("BaseModel", out string? baseModel))
        {
            manualSettingsViewModel.TrySetSelectedModel(brand, baseModel, static(string brandName) => brandName == IsUnknownName);
        }
        if (TryGetBool(settings, "UseMJpeg", out var useMJpeg))
        {
            manualSettingsViewModel.UseMJpeg = useMJpeg;
        }
        // Strings are applied even when empty, so a line Url1= sets Url1 to an empty string.
        if (settings.TryGetValue("Url1", out string? url1))
        {
            manualSettingsViewModel.Url1 = url1;
        }
        if (TryGetBool(settings, "IsSecondaryStreamEnabled", out var secondaryStreamEnabled))
        {
            manualSettingsViewModel.IsSecondaryStreamEnabled = secondaryStreamEnabled;
        }
        if (settings.TryGetValue("Url2", out string? url2))
        {
            manualSettingsViewModel.Url2 = url2;
        }
        // An int must parse as a whole, so PortRTSP=abc or PortRTSP= leaves the port unchanged.
        if (TryGetInt(settings, "PortRTSP", out var portRtsp))
        {
            manualSettingsViewModel.PortRTSP = portRtsp;
        }
        if (TryGetBool(settings, "UseTCP", out var useTcp))
        {
            manualSettingsViewModel.UseTCP = useTcp;
        }
        if (TryGetInt(settings, "PortForDetector", out var portForDetector))
        {
            manualSettingsViewModel.PortForDetector = portForDetector;
        }
        if (TryGetInt(settings, "PortForAudio", out var portForAudio))
        {
            manualSettingsViewModel.PortForAudio = portForAudio;
        }
        if (TryGetInt(settings, "Timeout", out var timeout))
        {
            manualSettingsViewModel.Timeout = timeout;
        }
        if (TryGetBool(settings, "IsAudioEnabled", out var isAudioEnabled))
        {
            manualSettingsViewModel.IsAudioEnabled = isAudioEnabled; 
        }
        if (TryGetBool(settings, "IsPTZEnabled", out var isPTZSupported))
        {
            manualSettingsViewModel.IsPTZEnabled = isPTZSupported;
        }
        if (TryGetBool(settings, "IsBidirectionalAudioEnabled", out var isBidirectionalAudioEnabled))
        {
            manualSettingsViewModel.IsBidirectionalAudioEnabled = isBidirectionalAudioEnabled;
        }
        if (TryGetInt(settings, "NumInPins", out var numInPins))
        {
            manualSettingsViewModel.NumInPins = numInPins;
        }
        if (TryGetInt(settings, "NumOutPins", out var numOutPins))
        {
            manualSettingsViewModel.NumOutPins = numOutPins; 
        }
    }

    /// <summary>
    /// Lines are parsed the same way as in ApplyChannelManualSettings. IP, Login and Password are
    /// copied verbatim, empty values included, and PortOnvif changes only when it parses.
    /// </summary>
    internal static void ApplyOnvifConnectionPointSettings(string settingsText, IOnvifConnectionPointSettings model)
    {
        var settings = new Dictionary<string, string>();

        string[] lines = settingsText.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        foreach (string line in lines)
        {
            var parts = line.Split('=');
            if (parts.Length >= 2)
            {
                string settingName = parts[0];
                string settingValue = string.Join("=", parts.Skip(1));
                settings[settingName] = settingValue;
            }
        }

        if (settings.TryGetValue("IP", out string? ip))
        {
            model.IP = ip;
        }
        if (TryGetInt(settings, "PortOnvif", out var portOnvif)) 
        {
            model.PortOnvif = portOnvif; 
        }
        if (settings.TryGetValue("Login", out string? login))
        {
            model.Login = login;
        }
        if (settings.TryGetValue("Password", out string? password))
        {
            model.Password = password;
        }
    }

    /// <summary>
    /// Presetting 0 keeps the out value defined when the key is missing, and int.TryParse uses the
    /// current culture.
    /// </summary>
    private static bool TryGetInt(Dictionary<string, string> dictionary, string settingName, out int value)
    {
        value = 0;
        return dictionary.TryGetValue(settingName, out var settingValue)
            && Int32.TryParse(settingValue, out value);
    }

    /// <summary>
    /// bool.TryParse accepts True or False in any case, which matches what interpolating a bool
    /// produces, while 1 or yes fail and leave value false.
    /// </summary>
    private static bool TryGetBool(Dictionary<string, string> dictionary, string settingName, out bool value)
    {
        value = false;
        return dictionary.TryGetValue(settingName, out var settingValue)
            && Boolean.TryParse(settingValue, out value);
    }
}
