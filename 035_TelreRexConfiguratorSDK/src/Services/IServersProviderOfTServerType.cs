/*
 * Declares a typed server-list contract, extending IServersProvider, for adding, removing,
 * connecting, moving and sorting servers of one IServer type.
 */
using System.Collections.Generic;

using TelreRex.Configurator.SDK.Models.Servers;

namespace TelreRex.Configurator.SDK.Services
{
	public interface IServersProvider<TServerType> : IServersProvider
		where TServerType : IServer
	{
		IEnumerable<TServerType> Servers { get; }

		/// <summary>
		/// When the caller omits index it is -1; what that value means for placement is left to
		/// implementations.
		/// </summary>
		TServerType AddServer(string host, uint port, string password, int index = -1);
		void Remove(TServerType server);
		void TryToConnect(TServerType server);

		int IndexOf(TServerType server);
		void ChangeConnectionPoint(TServerType server, string newHost, uint newPort);

		void MoveServer(int serverIndex, int newIndex);

		void OrderByName(bool ascending = true);
		void OrderByHost(bool ascending = true);

	}
}
