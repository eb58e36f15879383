/*
 * Writes server-wide access levels to a server through a caller-supplied setter. ApplyServerAccess
 * compares each of the four desired levels with the server's current Settings.Access and, for each
 * one that differs, invokes the setter with the server, a fixed key and the level's ToServerValue
 * result.
 */
using System;
using JetBrains.Annotations;

using TelreRex.Enterprise.Domain.Shared.Security;

namespace TelreRex.Settings.Security
{
    /// <summary>
    ///   Служебный класс для задания настроек уровней доступа.
    /// </summary>
    internal class SetAccessLevelsHelper
    {
        #region Конструкторы

        public SetAccessLevelsHelper(DirectConnectedServer server, Action<TelreRexServer, string, int> setValue)
        {
            _server = server;
            _setValue = setValue;
        }

        #endregion

        /// <summary>
        /// If all four levels already match, no call is made; the comparison reads the server's
        /// settings at call time, and each differing level is sent on its own.
        /// </summary>
        public void ApplyServerAccess(ServerAccessSettings serverAccess)
        {
            TelreRexAccess settingsAccess = _server.Settings.Access;

            if (serverAccess.Read != settingsAccess.Read)
                _setValue.Invoke(_server, ServerReadKey, serverAccess.Read.ToServerValue());

            if (serverAccess.Write != settingsAccess.Write)
                _setValue.Invoke(_server, ServerWriteKey, serverAccess.Write.ToServerValue());

            if (serverAccess.Play != settingsAccess.Play)
                _setValue.Invoke(_server, ServerPlayKey, serverAccess.Play.ToServerValue());

            if (serverAccess.PTZ != settingsAccess.PTZ)
                _setValue.Invoke(_server, ServerPtzKey, serverAccess.PTZ.ToServerValue());
        }

        private const string ServerReadKey = "server.access.read";
        private const string ServerWriteKey = "server.access.write";
        private const string ServerPlayKey = "server.access.play";
        private const string ServerPtzKey = "server.access.ptz";

        private readonly DirectConnectedServer _server;
        private readonly Action<TelreRexServer, string, int> _setValue;
    }
}
