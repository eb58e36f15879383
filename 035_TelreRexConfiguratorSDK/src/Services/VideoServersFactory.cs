/*
 * Builds video server objects with host, port and credentials. The three-argument overload
 * supplies a fixed login name and delegates to the four-argument one.
 */
using TelreRex.Configurator.SDK.Models;
using TelreRex.Configurator.SDK.Models.Servers;

namespace TelreRex.Configurator.SDK.Services
{
    internal class VideoServersFactory : IServersFactory<IVideoServer>
    {
        public IVideoServer CreateServer(string host, uint port, string password)
        {
            return CreateServer(host, port, "root", password);
        }

        public IVideoServer CreateServer(string host, uint port, string login, string password)
        {
            return new VideoServer(new ServerHostInfo(host, port))
            {
                Credentials = new Credential(login, password)
            };
        }
    }
}
