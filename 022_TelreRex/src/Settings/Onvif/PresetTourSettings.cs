/*
 * Wraps one preset tour with its token and the tour options the device reports, and supports
 * copying and comparing it.
 */
using System;
using Onvif.Services;

namespace TelreRex.Settings.Onvif;

public class PresetTourSettings : NotifyObject, IEquatable<PresetTourSettings>
{
    public string Token { get; }

    public PresetTour Tour { get; }

    public PTZPresetTourOptions Options { get; }

    internal PresetTourSettings(string token, PresetTour tour, PTZPresetTourOptions options)
    {
        Token = token;
        Tour = tour;
        Options = options;
    }

    public PresetTourSettings Clone()
    {
        // Only the tour is deep-copied via Tour.Clone; the token string and the options object are
        // shared with the original.
        return new PresetTourSettings(Token, Tour.Clone(), Options);
    }

    public bool Equals(PresetTourSettings? other)
    {
        if (other == null) return false;
        if (ReferenceEquals(this, other)) return true;
        // Equality looks only at Tour, so instances with different tokens or options still compare
        // equal when their tours match.
        return Equals(Tour, other.Tour);
    }

    public override bool Equals(object? obj)
    {
        if (obj == null) return false;
        if (ReferenceEquals(this, obj)) return true;
        if (obj.GetType() != GetType()) return false;
        return Equals((PresetTourSettings)obj);
    }
}
