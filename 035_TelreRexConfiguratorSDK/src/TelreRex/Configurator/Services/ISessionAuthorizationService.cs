/*
 * Declares a session password check that reports authorization state and exposes an Authorized
 * event.
 */
using System;

namespace TelreRex.Configurator.Services;

public interface ISessionAuthorizationService
{
    bool IsAuthorized { get; }
    bool IsDefaultPassword { get; }

    event Action Authorized;

    bool TryAuthorize(string password);
}
