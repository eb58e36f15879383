/*
 * Entry point the SDK uses for this server type. It exposes the scheme names and returns a new
 * ServerDiscovery and ServerFactory on each call, without using the service provider.
 */
using System;
using TelreRex.Client.SDK;

namespace TelreRex.UnifiedVideoServer
{
    public class UnifiedServerPlugin : IServerPlugin
    {
        /// <summary>
        /// ServerFactory returns the same two strings, and UnifiedVideoServer uses the unique one
        /// when it builds its unique marker.
        /// </summary>
        public const string SchemeName = "uv";
        public const string UniqueSchemeName = "uvid";

        #region Implementation of IServerPlugin

        public string Scheme
        {
            get
            {
                return SchemeName;
            }
        }

        public string UniqueScheme
        {
            get
            {
                return UniqueSchemeName;
            }
        }

        public IServerDiscovery CreateDiscovery(IServiceProvider serviceProvider)
        {
            return new ServerDiscovery();
        }

        public IServerFactory CreateFactory(IServiceProvider serviceProvider)
        {
            return new ServerFactory();
        }

        #endregion
    }
}
