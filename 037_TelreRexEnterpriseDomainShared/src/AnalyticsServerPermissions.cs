using System;
using JetBrains.Annotations;

namespace TelreRex.Enterprise.Domain.Shared;

/// <summary>
///     Permission for any analytics server REST-API
/// </summary>
[PublicAPI]
[Flags]
public enum AnalyticsServerPermissions
{
    /// <summary>
    ///     None permission
    /// </summary>
    None = 0,

    /// <summary>
    ///     User permission
    /// </summary>
    User = 1 << 0,

    /// <summary>
    ///     Operator permission
    /// </summary>
    Operator = 1 << 1,

    /// <summary>
    ///     Admin permission
    /// </summary>
    Admin = 1 << 2,

    /// <summary>
    ///     External authentication service
    /// </summary>
    ExternalAuthService = 1 << 3
}
