namespace TelreRex.Client.SDK;

public static class TimeProfileExtensions
{
    /// <summary>
    /// True when any of the profiles covers the moment; false for none.
    /// </summary>
    public static bool IsAnyOfProfilesActive(this IEnumerable<TimeProfile> timeProfiles, DateTime moment)
        => timeProfiles.Any(profile => profile.IsActive(moment));
}
