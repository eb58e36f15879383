/*
 * Creates analytics server connections for markers with the "nva" scheme. It chooses classic
 * authentication or enterprise authentication, depending on whether an enterprise client service
 * is registered. The default host, port and sort order are the values this factory exposes through
 * `IServerFactory`.
 */
using System;
using System.Composition;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using TelreRex.Client.SDK;
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Logging;

namespace TelreRex.AnalyticsServer
{
    public class ServerFactory : IServerFactory
    {
        private readonly IServiceProvider _serviceProvider;
        private readonly ILoggerFactory _loggerFactory;

        public ServerFactory(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
            // The result of `TryGetService` is ignored, so `_loggerFactory` can stay null when no
            // logger factory is registered. That null is then passed on to
            // `ClassicAuthAnalyticsServer`.
            ServiceAssistant.TryGetService(_serviceProvider, out _loggerFactory);
        }

        public string Scheme => "nva";

        public string AddServerDescription => Properties.Resources.AnalyticsServerDescription;

        public string DefaultHost => "192.168.0.100";

        public ushort DefaultPort => 5000;

        public int SortOrder => 2;

        /// <summary>
        /// May return null. This happens when the enterprise service knows no description for the
        /// marker, or returns no permissions for it. In both cases
        /// `reporter.RestrictedByEnterprise` is called first, so callers should treat null as
        /// "blocked" rather than as an error.
        /// </summary>
        public async Task<IServer> TryCreateServerAsync(Marker marker, IServerReporter reporter, CancellationToken cancellationToken)
        {
            if (!ServiceAssistant.TryGetService(_serviceProvider, out IEnterpriseClientService enterpriseService))
            {
                return new ClassicAuthAnalyticsServer(marker, reporter, _loggerFactory);
            }

            // The description must be fetched first, because its `Id` is the key used for the
            // permission lookup.
            var serverDesc = await enterpriseService.TryGetAnalyticsServerDescriptionAsync(marker, cancellationToken);
            if (serverDesc == null)
            {
                reporter.RestrictedByEnterprise(marker);
                return null;
            }

            var permissions = await enterpriseService.TryGetAnalyticsServerPermissionsAsync(serverDesc.Id, cancellationToken);
            if (permissions == null)
            {
                reporter.RestrictedByEnterprise(marker);
                return null;
            }

            // The enterprise server receives the permissions and the service. Authentication then
            // goes through the enterprise service, not through classic credentials.
            return new EnterpriseAuthAnalyticsServer(marker, serverDesc.Id, enterpriseService, permissions, reporter);
        }

        public string UniqueScheme { get; } = "nvaid";
    }
}
