/*
 * Turns each Active Directory lookup report into a log entry, using a localized message from
 * Global.Language. UserIsNotInDomain and NoEnterpriseServerPropertyFound log at information level.
 * Every other callback logs at error level and passes the exception along when one is given. The
 * logger is supplied once through the constructor, and the class keeps no other state.
 */
using System;
using Microsoft.Extensions.Logging;
using TelreRex.Client.Localization;
using static TelreRex.Client.Utils.WorkingWithActiveDirectory;

namespace TelreRex.ClientCore.Localization;

public class WorkingWithActiveDirectoryReporter : IReporter
{
    private ILogger _logger;

    public WorkingWithActiveDirectoryReporter(ILogger logger)
    {
        _logger = logger;
    }

    public void UserIsNotInDomain()
    {
        _logger.LogInformation(Global.Language.WorkingWithActiveDirectory_UserIsNotInDomain);
    }

    public void UnknownFormat(string enterpriseServer)
    {
        // The server string is merged into the localized template by string.Format, so it appears
        // in the message text rather than as a structured log argument.
        _logger.LogError(string.Format(Global.Language.WorkingWithActiveDirectory_UnknownFormat, enterpriseServer));
    }

    public void FindByIdentityError(Exception exception)
    {
        _logger.LogError(exception: exception, Global.Language.WorkingWithActiveDirectory_FindByIdentityError);
    }

    public void ReadUseAuthServerPropertyError(Exception exception)
    {
        _logger.LogError(exception, Global.Language.WorkingWithActiveDirectory_ReadUseAuthServerPropertyError);
    }

    public void ReadUserGroupsError(Exception exception)
    {
        _logger.LogError(exception, Global.Language.WorkingWithActiveDirectory_ReadUserGroupsError);
    }

    public void GetEnterpriseServerAddressFromRootError(Exception exception)
    {
        _logger.LogError(exception, Global.Language.WorkingWithActiveDirectory_GetEnterpriseServerAddressFromRootError);
    }

    public void NoEnterpriseServerPropertyFound()
    {
        _logger.LogInformation(Global.Language.WorkingWithActiveDirectory_NoEnterpriseServerPropertyFound);
    }

    public void NoEnterpriseServerPropertyFoundOnRoot()
    {
        _logger.LogError(Global.Language.WorkingWithActiveDirectory_NoEnterpriseServerPropertyFoundOnRoot);
    }

    public void UseEnterpriseServerIsFalse()
    {
        _logger.LogError(Global.Language.WorkingWithActiveDirectory_UseEnterpriseServerIsFalse);
    }
}
