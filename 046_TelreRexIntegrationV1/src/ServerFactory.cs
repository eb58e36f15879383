/*
 * Describes how TelreRex servers are addressed and creates a server object for a marker. Without
 * an enterprise service, it returns a classic-auth server. With one, it fetches the server's
 * description and then its permissions; if either is missing, it reports the marker as restricted
 * by the enterprise and returns null instead of a server.
 */
using System;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Client.SDK;
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Enterprise.Domain.Shared.Security;
using TelreRex.IntegrationV1.Properties;

namespace TelreRex.IntegrationV1
{
    public class ServerFactory : IServerFactory
    {
        public string AddServerDescription => Resources.TelreRexServerDescription;
        public string Scheme { get; } = "telrerex";
        public string UniqueScheme { get; } = "nvid";
        public string DefaultHost { get; } = "192.168.0.100";
        public ushort DefaultPort { get; } = 7000;
        public int SortOrder { get; } = 1;

        private readonly IServiceProvider _serviceProvider;
        private readonly ICurrentUser _currentUser;

        public ServerFactory(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
            // ICurrentUser is required up front, so a missing registration fails when the factory
            // is built rather than on the first server creation.
            if (!_serviceProvider.TryGetService<ICurrentUser>(out var currentUser))
            {
                throw new ServiceActivationException($@"ICurrentUser service hasn't been found");
            }

            _currentUser = currentUser;
        }

        public async Task<IServer?> TryCreateServerAsync(Marker marker, IServerReporter reporter, CancellationToken cancellationToken)
        {
            if (!_serviceProvider.TryGetService<IEnterpriseClientService>(out var enterpriseService))
            {
                // The classic-auth server needs no enterprise lookups, so it is returned without
                // awaiting anything.
                return new ClassicAuthDominationServer(marker, _currentUser, reporter);
            }

            var serverDesc = await enterpriseService.TryGetVideoServerDescriptionAsync(marker, cancellationToken);
            if (serverDesc == null)
            {
                reporter.RestrictedByEnterprise(marker);
                return null;
            }

            // Permissions are looked up by the description's Id, so the description must be
            // fetched first.
            var serverPermsSub = await enterpriseService.TryGetVideoServerPermissionsAsync(serverDesc.Id, cancellationToken);
            if (serverPermsSub == null)
            {
                reporter.RestrictedByEnterprise(marker);
                return null;
            }

            return new EnterpriseAuthDominationServer(marker, serverDesc.Id, enterpriseService, serverPermsSub, _currentUser, reporter);
        }
    }
}
