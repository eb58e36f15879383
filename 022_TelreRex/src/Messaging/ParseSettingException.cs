using System;

namespace TelreRex.Messaging;

/// <summary>
/// A setting that the server sent could not be read.
/// </summary>
public class ParseSettingException(string settingName, Exception innerException)
    : Exception($"Setting '{settingName}' could not be read.", innerException)
{
    public string SettingName { get; } = settingName;
}
