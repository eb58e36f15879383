using System;
using Onvif;
using Onvif.Services;

namespace TelreRex.Settings.Onvif;

/// <summary>
/// The imaging settings of one video source as the camera reported them, with the options that
/// bound them. Settings is the part that is edited and written back.
/// </summary>
public class ImagingSettings : IEquatable<ImagingSettings>
{
    public string Token { get; }

    public ImagingSettings20 Settings { get; }

    public ImagingOptions20 Options { get; }

    internal ImagingSettings(string token, ImagingSettings20 settings, ImagingOptions20 options)
    {
        Token = token;
        Settings = settings;
        Options = options;
    }

    /// <summary>
    /// Settings are deep-copied; Options are shared with the copy.
    /// </summary>
    public ImagingSettings Clone()
    {
        return new ImagingSettings(Token, SoapSerializator.Clone(Settings), Options);
    }

    /// <summary>
    /// Equal when they are for the same source and their settings write the same XML.
    /// </summary>
    public bool Equals(ImagingSettings? other)
    {
        if (other == null) return false;
        if (ReferenceEquals(this, other)) return true;
        return Token == other.Token && SoapSerializator.Serialize(Settings) == SoapSerializator.Serialize(other.Settings);
    }

    public override bool Equals(object? obj) => Equals(obj as ImagingSettings);

    public override int GetHashCode() => Token?.GetHashCode() ?? 0;
}
