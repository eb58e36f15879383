/*
 * Defines the three sign-in choices as shared singleton instances, each identified by a display
 * name, and decides which of them to offer. Local and manual enterprise sign-in are always
 * offered. Automatic enterprise sign-in is added only when a directory lookup for the current
 * Windows user name finds an enterprise server address.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using TelreRex.ClientCore.Localization;
using TelreRex.Client.Utils;

namespace TelreRex.Client.Models;

public abstract class AuthenticationMethod
{
    protected AuthenticationMethod(string name)
    {
        // Every method needs a non-empty name; derived classes supply localized or fixed text.
        if (string.IsNullOrEmpty(name)) throw new ArgumentException($"'{nameof(name)}' cannot be null or empty.", nameof(name));

        Name = name;
    }

    public string Name { get; }

    public static IReadOnlyList<AuthenticationMethod> DetectAvailableMethods(ILogger logger)
    {
        // The result is ordered Local, EnterpriseManual, then EnterpriseAuto when detected.
        var result = new List<AuthenticationMethod> {Local, EnterpriseManual};
        if (WorkingWithActiveDirectory.TryGetEnterpriseServerAddress(Environment.UserName,
                new WorkingWithActiveDirectoryReporter(logger), out _))
        {
            result.Add(EnterpriseAuto);
        }

        return result;
    }

    public static AuthenticationMethod Local { get; } = new LocalAuthenticationMethod();
    public static AuthenticationMethod EnterpriseAuto { get; } = new EnterpriseAutoAuthenticationMethod();
    public static AuthenticationMethod EnterpriseManual { get; } = new EnterpriseManualAuthenticationMethod();
}

public sealed class LocalAuthenticationMethod : AuthenticationMethod
{
    public LocalAuthenticationMethod() : base(Localization.Global.Language.LocalProvider)
    {
    }
}

public abstract class EnterpriseAuthenticationMethod : AuthenticationMethod
{
    /// <summary>
    /// The name is a fixed product prefix followed by the variant, "Auto" or "Manual".
    /// </summary>
    protected EnterpriseAuthenticationMethod(string name) : base($"Domination™ ЦСУ {name}")
    {
    }
}

public sealed class EnterpriseAutoAuthenticationMethod : EnterpriseAuthenticationMethod
{
    public EnterpriseAutoAuthenticationMethod() : base("Auto")
    {
    }
}

public sealed class EnterpriseManualAuthenticationMethod : EnterpriseAuthenticationMethod
{
    public EnterpriseManualAuthenticationMethod() : base("Manual")
    {
    }
}
