/*
 * Builds authenticated Enterprise server services in three ways: settings access with a login and
 * password, client access with Windows domain authentication, and client access with saved JWT
 * credentials. Each entry point records the authentication method on the reporter, creates the
 * HTTP service, logs in through a Context, then asks the Context for the finished service. Any
 * failure yields null, and server errors go to the reporter. The Context owns the HTTP service and
 * disposes it at the end of the using block unless a created service has taken it over.
 */
using Microsoft.Extensions.Logging;
using TelreRex.Client.Localization;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Enterprise.SDK;
using TelreRex.Enterprise.SDK.API;
using static TelreRex.Enterprise.SDK.API.UsersApi;
using TelreRex.Enterprise.SDK.Core;

namespace TelreRex.Client.Services;

public static class EnterpriseServiceFactory
{
    /// <summary>
    /// The method is recorded before any network call, so the reporter shows it even when creation
    /// fails.
    /// </summary>
    public static async Task<IEnterpriseClientSettingsService?> TryCreateEnterpriseServiceForSettings( Uri address, string login, string password, AuthenticationServiceReporter reporter, ILogger logger, CancellationToken cancellationToken )
    {
        reporter.LastAuthenticationMethod = AuthenticationMethod.EnterpriseManual;
        // If the HTTP factory returns false, login is skipped and the method returns null.
        if( EnterpriseServiceHttp.TryCreateWithJWTAuthentication( address, logger, out var service ))
        {
            using var factory = new Context( service, reporter );

            if( await factory.LoginJwt( login, password, reporter, cancellationToken ))
            {
                return await factory.CreateEnterpriseClientSettingsService( address, cancellationToken );
            }
        }

        return null;
    }

    public static async Task<IEnterpriseClientService?> TryCreateForClientWithWindowsAuth( Uri address, AuthenticationServiceReporter reporter, ILogger logger, CancellationToken cancellationToken )
    {
        reporter.LastAuthenticationMethod = AuthenticationMethod.EnterpriseAuto;

        if( EnterpriseServiceHttp.TryCreateWithWindowsAuthentication( address, logger, out var enterpriseServiceHttp ))
        {
            using var factory = new Context( enterpriseServiceHttp, reporter );
            
            if( await factory.LoginAsDomainMember( reporter, cancellationToken ))
            {
                return await factory.CreateEnterpriseClientServiceAsync( AuthenticationMethod.EnterpriseAuto, cancellationToken );
            }
        }

        return null;
    }

    public static async Task<IEnterpriseClientService?> TryCreateForClientWithJwtAuth( EnterpriseConnectionInfo enterpriseConnectionInfo, AuthenticationServiceReporter reporter, ILogger logger, CancellationToken cancellationToken )
    {
        reporter.LastAuthenticationMethod = AuthenticationMethod.EnterpriseManual;

        if( EnterpriseServiceHttp.TryCreateWithJWTAuthentication( enterpriseConnectionInfo.ServerAddress, logger, out var enterpriseServiceHttp ))
        {
            using var factory = new Context( enterpriseServiceHttp, reporter );

            // A blank or whitespace password skips the login request and makes the method return
            // null. When a password is present, Login is assumed to be non-null.
            var result = !string.IsNullOrWhiteSpace( enterpriseConnectionInfo.Password );
            if( result )
            {
                result = await factory.LoginJwt( enterpriseConnectionInfo.Login!, enterpriseConnectionInfo.Password!, reporter, cancellationToken );
            }

            if( result )
            {
                return await factory.CreateEnterpriseClientServiceAsync( AuthenticationMethod.EnterpriseManual, cancellationToken );
            }
        }

        return null;
    }

    private sealed class Context : IDisposable
    {
        private readonly AuthenticationServiceReporter _reporter;
        private EnterpriseServiceHttp? _enterpriseServiceHttp;

        public Context( EnterpriseServiceHttp enterpriseServiceHttp, AuthenticationServiceReporter reporter )
        {
            _enterpriseServiceHttp = enterpriseServiceHttp;
            _reporter = reporter;
        }

        /// <summary>
        /// Disposes only an HTTP service not yet handed over, because the Create methods null the
        /// field after passing it on.
        /// </summary>
        public void Dispose()
        {
            _enterpriseServiceHttp?.Dispose();
        }

        /// <summary>
        /// Completes synchronously; the settings service takes the HTTP service without any further
        /// request.
        /// </summary>
        public Task<IEnterpriseClientSettingsService> CreateEnterpriseClientSettingsService( Uri address, CancellationToken cancellationToken )
        {
            var service = new EnterpriseClientSettingsService( _enterpriseServiceHttp! );
            // Clearing the field transfers ownership, so disposing the Context leaves the HTTP
            // service alive for the new service.
            _enterpriseServiceHttp = null;
            return Task.FromResult< IEnterpriseClientSettingsService >(service);
        }

        public async Task<IEnterpriseClientService?> CreateEnterpriseClientServiceAsync( AuthenticationMethod method, CancellationToken cancellationToken )
        {
            // Six requests run in order. If any of them except features fails, its errors are
            // reported and null is returned, and the HTTP service is disposed with the Context.
            var getClientLocalSecurity = await _enterpriseServiceHttp!.ClientSettingsApi.GetClientLocalSecurityAsync( cancellationToken );
            if( !getClientLocalSecurity.TryGetResult( out var localSecurity, out var errors ) )
            {
                ReportErrors( errors );
                return null;
            }

            var getClientProfile = await _enterpriseServiceHttp.ClientSettingsApi.GetClientProfileAsync( cancellationToken );
            if( !getClientProfile.TryGetResult( out var profile, out errors ) )
            {
                ReportErrors( errors );
                return null;
            }

            var getVideoServers = await _enterpriseServiceHttp.AvailableVideoServersApi.GetServersAsync( cancellationToken );
            if( !getVideoServers.TryGetResult( out var videoServers, out  errors ) )
            {
                ReportErrors( errors );
                return null;
            }
            
            var getAnalyticsServers = await _enterpriseServiceHttp.AvailableAnalyticsServersApi.GetServersAsync( cancellationToken );
            if( !getAnalyticsServers.TryGetResult( out var analyticsServers, out  errors ) )
            {
                ReportErrors( errors );
                return null;
            }

            var getFeatures = await _enterpriseServiceHttp.StatusApi.GetFeatures(cancellationToken);
            if( !getFeatures.TryGetResult( out var features, out errors ))
            {
                ReportErrors( errors );
                // Features are optional: on failure the service is built with an empty collection.
                features = [];
            }

            var getUserDescription = await _enterpriseServiceHttp.ClientSettingsApi.GetUserDescription( cancellationToken );
            if( !getUserDescription.TryGetResult( out var user, out errors ) )
            {
                ReportErrors( errors );
                return null;
            }

            var service = new EnterpriseClientService( _enterpriseServiceHttp!, features, profile, localSecurity, videoServers, analyticsServers, user, _reporter, method );
            // Same ownership hand-over as in the settings path.
            _enterpriseServiceHttp = null;
            return service;
        }

        public async Task<bool> LoginJwt( string userName, string userPassword, AuthenticationServiceReporter reporter, CancellationToken cancellationToken )
        {
            // A failed login forwards its errors and returns false.
            var credentials = new AuthenticationApi.Credentials( userName, userPassword );
            var login = await _enterpriseServiceHttp!.AuthenticationApi.LoginAsync( credentials, reporter, cancellationToken );
            if( login.Success )
            {
                return true;
            }

            ReportErrors( login.Errors );
            return false;
        }

        public async Task<bool> LoginAsDomainMember( AuthenticationServiceReporter reporter, CancellationToken cancellationToken )
        {
            // Domain login checks the server version first; servers older than 1.2 are rejected
            // before any login request is sent.
            var getVersionInfo = await _enterpriseServiceHttp!.VersionInfoApi.GetVersionInfo( cancellationToken );
            if( !getVersionInfo.TryGetResult( out var versionInfo, out var errors ))
            {
                ReportErrors( errors );
                return false;
            }

            // A version string that cannot be parsed reports a localized parsing error and fails.
            if( !Version.TryParse( versionInfo.Version, out var version ))
            {
                ReportErrors( [ string.Format( Global.Language.EnterpriseVersionParsingError, versionInfo.Version  ) ] );
                return false;
            }

            // Versions are compared by component: 1.1.9 is rejected, 1.2 and 1.2.0 pass, and 1.10
            // also passes because 10 is greater than 2.
            if( version < new Version( 1, 2 ) )
            {
                ReportErrors( [ string.Format( Global.Language.EnterpriseVersionTooOld, versionInfo.Version ) ] );
                return false;
            }

            var login = await _enterpriseServiceHttp.AuthenticationApi.LoginAsDomainMemberAsync( reporter, cancellationToken );
            if( login.Success )
            {
                return true;
            }

            ReportErrors( login.Errors );
            return false;
        }

        /// <summary>
        /// Each message is passed to the reporter separately.
        /// </summary>
        private void ReportErrors( IReadOnlyList<string> errors )
        {
            foreach( var error in errors )
            {
                _reporter.EnterpriseServerError( error );
            }
        }
    }


}
