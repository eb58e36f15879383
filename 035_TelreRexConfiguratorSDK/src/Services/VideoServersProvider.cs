/*
 * Video-server version of the provider: builds the server list from the session's VideoServers
 * data and keeps the two in step.
 */
using System.Collections.ObjectModel;
using System.Linq;
using TelreRex.Configurator.SDK.Config;
using TelreRex.Configurator.SDK.Models.Servers;
using TelreRex.UICommon;

namespace TelreRex.Configurator.SDK.Services
{
    // ReSharper disable once UnusedType.Global

    internal class VideoServersProvider : ServersProviderBase<IVideoServer>
    {
        public VideoServersProvider(
            IDataModel<ISession> sessionModel, IServersFactory<IVideoServer> serversFactory) : base(sessionModel, serversFactory)
        {
        }

        protected override ObservableCollection<IVideoServer> CreateServersCollection(ISession session)
        {
            // A session without video server data gets an empty collection, and that collection is
            // not assigned back to the session.
            var configServers = session.VideoServers ?? new ObservableCollection<ServerData>();
            // Each stored entry is turned into a server through the factory and bound to it.
            // Select is lazy, so this runs only when the collection enumerates it.
            var videoServers = configServers.Select(data =>
            {
                var server = ServersFactory.CreateServer(data.Host, data.Port, data.Login, data.Password);
                data.BindToTargetServer(server);
                return server;
            });
            // Servers added to the synchronizing collection later are mapped back to new
            // ServerData entries through the constructor lambda.
            return new SynchronizingObservableCollection<IVideoServer, ServerData>(
                configServers,
                s => new ServerData(s)
                , videoServers, null);
        }
    }
}
