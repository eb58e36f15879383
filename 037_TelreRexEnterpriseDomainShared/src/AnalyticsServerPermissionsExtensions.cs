using System;
using JetBrains.Annotations;

namespace TelreRex.Enterprise.Domain.Shared;

/// <summary>
///     Additional analytics server extensions
/// </summary>
[PublicAPI]
public static class AnalyticsServerPermissionsExtensions
{
    // Emphasize list order
    private static readonly AnalyticsServerPermissions[] PriorityMap =
    [
        AnalyticsServerPermissions.None,
        AnalyticsServerPermissions.User,
        AnalyticsServerPermissions.Operator,
        AnalyticsServerPermissions.Admin,
        AnalyticsServerPermissions.ExternalAuthService
    ];

    /// <summary>
    ///     Get compose of 2 permissions
    /// </summary>
    /// <param name="x">Source x</param>
    /// <param name="y">Source y</param>
    /// <returns>Maximum value</returns>
    public static AnalyticsServerPermissions Compose(AnalyticsServerPermissions x, AnalyticsServerPermissions y)
    {
        // Priority is the position in PriorityMap, not the flag value. A combined value such as
        // User|Operator is not listed, so it gets -1 and loses to every listed value.
        int xPriority = Array.IndexOf(PriorityMap, x);
        int yPriority = Array.IndexOf(PriorityMap, y);

        // Ties return y. For example, Compose(Admin, User) gives Admin, and two unlisted values
        // give y.
        return xPriority > yPriority
            ? x
            : y;
    }
}
