/*
 * Editable settings for a user: access level, TxLimit and network adapter restriction, each with
 * an AreXTheSame flag, plus a password change and the allowed levels and restrictions.
 */
using TelreRex.Enterprise.Domain.Shared.Security;

namespace TelreRex.Configurator.SDK.Models;

public interface IUserSettings : ISettings
{
    bool HasUserBeenRemoved { get; }

    string Name { get; }

    AccessLevel AccessLevel { get; set; }
    bool AreAccessLevelsTheSame { get; }

    int TxLimit { get; set; }
    bool AreTxLimitsTheSame { get; }

    NetworkAdaptersRestriction NetworkAdaptersRestriction { get; set; }
    bool AreNetworkAdaptersRestrictionsTheSame { get; }

    /// <summary>
    /// The password has no getter here and is only set through this method.
    /// </summary>
    void SetNewPassword(string password);

    AccessLevel MaxUserAccessLevel { get; }

    IReadOnlyList<NetworkAdaptersRestriction> PossibleNetworkAdaptersRestrictions { get; }
}
