namespace TelreRex.Analytics.SDK;

/// <summary>
/// The licence server the analytics server asks; a null Url means its own licence is used.
/// </summary>
public record LicenseServerConfiguration(string Url, string Password);
