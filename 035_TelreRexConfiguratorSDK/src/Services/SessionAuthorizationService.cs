/*
 * Checks a password against the one stored in the session and raises Authorized when they match.
 */
using System;
using TelreRex.Configurator.SDK.Config;
using TelreRex.Configurator.Services;

namespace TelreRex.Configurator.SDK.Services
{
    internal class SessionAuthorizationService : ISessionAuthorizationService
    {

        public event Action? Authorized;
        public bool IsAuthorized { get; private set; }

        private IDataModel<ISession> Session { get; }

        public SessionAuthorizationService(IDataModel<ISession> session)
        {
            Session = session ?? throw new ArgumentNullException(nameof(session));
        }

        public bool IsDefaultPassword => Session.Data.Password == "";

        public bool TryAuthorize(string password)
        {
            // A null argument is treated as an empty string before comparing. Each call overwrites
            // IsAuthorized, so a wrong password revokes an earlier success.
            IsAuthorized = Session.Data.Password == (password ?? string.Empty);
            if (IsAuthorized)
            {
                Authorized?.Invoke();
            }
            return IsAuthorized;
        }
    }
}
