/*
 * Wraps one named value under a registry key path, opened in the 32-bit view of a chosen hive, and
 * caches the value after the first read. Writes go to the registry first and update the cache only
 * if they succeed. Deleting the value clears the cache, so the next read goes back to the
 * registry. Every registry failure is rethrown as a plain Exception with a localized message.
 */
using System;
using TelreRex.Client.Localization;

namespace TelreRex.ClientSettings.Helpers;

internal class RegistryRecord<T>
{
    /// <summary>
    /// True once _value matches the registry, either after a read or after a successful write.
    /// </summary>
    private bool _valueLoaded;
    private T? _value;

    public T Value
    {
        get => GetValue();
        set => SetValue(value);
    }

    private RegistrySection Section { get; }

    private string RelativePath { get; }
        
    private string ValueName { get; }

    public RegistryRecord(RegistrySection section, string relativePath, string valueName)
    {
        Section = section;
        RelativePath = relativePath ?? throw new ArgumentNullException(nameof(relativePath));
        ValueName = valueName ?? throw new ArgumentNullException(nameof(valueName));
    }
        
    public void SetValue(T value)
    {
        SetRegistryValue(value);
    }

    /// <summary>
    /// Only the first call, or the first call after RemoveSection, touches the registry. Later
    /// calls return the cached value even if the registry has changed since.
    /// </summary>
    public T? GetValue()
    {
        if (!_valueLoaded)
        {
            LoadValue();
        }
            
        return _value;
    }

    public void RemoveSection()
    {
        try
        {
            var baseKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Section.ToRegistryHive(), Microsoft.Win32.RegistryView.Registry32);
            // Opens the key for writing. A missing key throws here, and the catch below rewraps
            // that exception with the unknown-error message.
            using var subKey = baseKey.OpenSubKey(RelativePath, true) ?? throw new Exception($"Appears '{RelativePath}' doesn't exist.");

            // DeleteValue throws for an absent name, so this check stops an already-missing value
            // from counting as an error.
            if (subKey.GetValue(ValueName) is not null)
            {
                subKey.DeleteValue(ValueName);
            }
        }
        catch (System.Security.SecurityException)
        {
            throw new Exception(Global.Language.PermissionError);
        }
        catch (UnauthorizedAccessException)
        {
            throw new Exception(Global.Language.PermissionError);
        }
        catch (Exception ex)
        {
            throw new Exception(string.Format(Global.Language.UnknownErrorFullMessage, ex.Message));
        }

        _valueLoaded = false;
    }

    private void LoadValue()
    {
        _value = GetRegistryValue();
        _valueLoaded = true;
    }

    private T? GetRegistryValue()
    {
        try
        {
            var baseKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Section.ToRegistryHive(), Microsoft.Win32.RegistryView.Registry32);
            using var subKey = baseKey.OpenSubKey(RelativePath);
            // The stored object is cast straight to T, so data of another registry type fails the
            // cast and is reported as an unknown error.
            return (T?)subKey!.GetValue(ValueName);
        }
        catch (System.Security.SecurityException)
        {
            throw new Exception(Global.Language.PermissionError);
        }
        catch (UnauthorizedAccessException)
        {
            throw new Exception(Global.Language.PermissionError);
        }
        catch (Exception ex)
        {
            throw new Exception(string.Format(Global.Language.UnknownErrorFullMessage, ex.Message));
        }
    }

    private void SetRegistryValue(T value)
    {
        try
        {
            var baseKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Section.ToRegistryHive(), Microsoft.Win32.RegistryView.Registry32);
            using var subKey = baseKey.OpenSubKey(RelativePath, true);
            subKey!.SetValue(ValueName, value!);
        }
        catch (System.Security.SecurityException)
        {
            throw new Exception(Global.Language.PermissionError);
        }
        catch (UnauthorizedAccessException)
        {
            throw new Exception(Global.Language.PermissionError);
        }
        catch (Exception ex)
        {
            throw new Exception(string.Format(Global.Language.UnknownErrorFullMessage, ex.Message));
        }

        _value = value;
        _valueLoaded = true;
    }
}
