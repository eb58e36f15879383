/*
 * Creates servers from a host, port and password, with an optional login; out makes the factory
 * covariant in the server type.
 */
using TelreRex.Configurator.SDK.Models.Servers;

namespace TelreRex.Configurator.SDK.Services;

public interface IServersFactory<out TServerType> where TServerType : IServer
    {
        public TServerType CreateServer(string host, uint port, string password);
        public TServerType CreateServer(string host, uint port, string login, string password);
    }
