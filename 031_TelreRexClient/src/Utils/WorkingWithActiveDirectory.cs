/*
 * Finds the enterprise server address for a domain user from Active Directory. The domUseAuth
 * attribute is looked up on the user and then depth-first through the user's groups. A boolean
 * true there sends the lookup to the domAuthServer attribute of the directory root, while an
 * absolute URI is used directly. Each failure or missing value is reported through IReporter and
 * ends in false rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace TelreRex.Client.Utils;
public static class WorkingWithActiveDirectory
{
    public interface IReporter
    {
        void UserIsNotInDomain();
        void UnknownFormat(string enterpriseServer);
        void FindByIdentityError(Exception exception);
        void ReadUseAuthServerPropertyError(Exception exception);
        void ReadUserGroupsError(Exception exception);
        void GetEnterpriseServerAddressFromRootError(Exception exception);
        void NoEnterpriseServerPropertyFound();
        void NoEnterpriseServerPropertyFoundOnRoot();
        void UseEnterpriseServerIsFalse();
    }

    private const string ServerAddress = "domAuthServer";
    private const string UseAuthServer = "domUseAuth";
    public static bool TryGetEnterpriseServerAddress(string userName, IReporter reporter, [NotNullWhen(true)] out Uri? address)
    {
        address = null;
        if (!ClientCore.Helpers.DomainChecker.IsInDomain())
        {
            reporter.UserIsNotInDomain();
            return false;
        }

        var useEnterpriseServer = GetUseEnterpriseServer(userName, reporter);
        if (string.IsNullOrEmpty(useEnterpriseServer))
        {
            reporter.NoEnterpriseServerPropertyFound();
            return false;
        }

        // bool.TryParse ignores case: "True" leads to the root lookup and "false" to
        // UseEnterpriseServerIsFalse. A value such as "yes" falls through to the URI check and
        // then to UnknownFormat.
        if (bool.TryParse(useEnterpriseServer, out var boolValue))
        {
            if (!boolValue)
            {
                reporter.UseEnterpriseServerIsFalse();
                return false;
            }
            if (!TryGetEnterpriseServerAddressFromRoot(reporter, out address))
                return false;
            return true;
        }

        // A value that is not a boolean must be a well-formed absolute URI string before it is
        // accepted.
        if (Uri.IsWellFormedUriString(useEnterpriseServer, UriKind.Absolute))
        {
            if (Uri.TryCreate(useEnterpriseServer, UriKind.Absolute, out address))
                return true;
        }

        reporter.UnknownFormat(useEnterpriseServer);
        return false;
    }

    private static string? GetUseEnterpriseServer(string userName, IReporter reporter)
    {
        try
        {
            using var context = new System.DirectoryServices.AccountManagement.PrincipalContext(System.DirectoryServices.AccountManagement.ContextType.Domain);
            using var userPrincipal = System.DirectoryServices.AccountManagement.UserPrincipal.FindByIdentity(context, System.DirectoryServices.AccountManagement.IdentityType.SamAccountName, userName);
            // An unknown user yields null, which the caller reports as
            // NoEnterpriseServerPropertyFound rather than as an error.
            if (userPrincipal == null)
                return null;

            var alreadyProcessed = new List<System.DirectoryServices.AccountManagement.Principal>();
            return Find(userPrincipal, alreadyProcessed, reporter);
        }
        catch (Exception exception)
        {
            reporter.FindByIdentityError(exception);
            return null;
        }
    }
    /// <summary>
    /// Returns the first non-blank domUseAuth value, checking the principal itself before recursing
    /// into each of its groups in order. alreadyProcessed lists visited groups, so nested or cyclic
    /// memberships are searched once. A read error on the user ends the search with null, but
    /// inside the recursion it only abandons that group, and the caller moves on to the next one.
    /// </summary>
    internal static string? Find(System.DirectoryServices.AccountManagement.Principal principal, List<System.DirectoryServices.AccountManagement.Principal> alreadyProcessed, IReporter reporter)
    {
        string? property;
        try
        {
            property = ReadProperty(principal, UseAuthServer);
            // Whitespace-only values count as absent, so the search continues into the groups.
            if (!string.IsNullOrWhiteSpace(property))
                return property;
        }
        catch (Exception exception)
        {
            reporter.ReadUseAuthServerPropertyError(exception);
            return null;
        }

        System.DirectoryServices.AccountManagement.PrincipalSearchResult<System.DirectoryServices.AccountManagement.Principal> groups;
        try
        {
            groups = principal.GetGroups();
        }
        catch (Exception exception)
        {
            reporter.ReadUserGroupsError(exception);
            return null;
        }

        foreach (var group in groups)
        {
            if (alreadyProcessed.Contains(group))
                continue;

            alreadyProcessed.Add(group);
            property = Find(group, alreadyProcessed, reporter);
            if (!string.IsNullOrWhiteSpace(property))
                return property;
        }

        return null;
    }

    private static string? ReadProperty(System.DirectoryServices.AccountManagement.Principal principal, string propertyName)
    {
        var underlyingObject = (System.DirectoryServices.DirectoryEntry)principal.GetUnderlyingObject();
        // Returns null when the attribute has no value.
        return underlyingObject?.Properties[propertyName]?.Value?.ToString();
    }

    private static bool TryGetEnterpriseServerAddressFromRoot(IReporter reporter, [NotNullWhen(true)] out Uri? uri)
    {
        uri = null;
        string? enterpriseServer;
        try
        {
            // A DirectoryEntry created without a path binds to the default directory root, and any
            // failure while reading it is reported and gives false.
            var root = new System.DirectoryServices.DirectoryEntry();
            var property = root.Properties[ServerAddress];
            enterpriseServer = property?.Value?.ToString();
        }
        catch (Exception exception)
        {
            reporter.GetEnterpriseServerAddressFromRootError(exception);
            return false;
        }

        if (string.IsNullOrEmpty(enterpriseServer))
        {
            reporter.NoEnterpriseServerPropertyFoundOnRoot();
            return false;
        }

        // Only Uri.TryCreate is applied here, without the well-formedness check used for the
        // user's own value.
        if (Uri.TryCreate(enterpriseServer, UriKind.Absolute, out uri))
            return true;

        reporter.UnknownFormat(enterpriseServer);
        return false;
    }
}
