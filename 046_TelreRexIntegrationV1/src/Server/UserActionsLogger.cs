/*
 * Tells the server that the current user took a snapshot, sending the user's ID, login name and
 * this machine's name. It returns early when the server has no Impl and swallows any exception
 * from the send.
 */
using System;
using TelreRex.Client.SDK;

namespace TelreRex.IntegrationV1.Server
{
    public class UserActionsLogger : IUserActionsLogger
    {
        private readonly DominationServer _server;
        private readonly ICurrentUser _currentUser;

        public UserActionsLogger(DominationServer server, ICurrentUser currentUser)
        {
            _server = server;
            _currentUser = currentUser;
        }

        public void SnapshotTaken(int channelID, DateTime snapshootTime)
        {
            var impl = _server.Impl;
            if (impl == null)
            {
                return;
            }

            try
            {
                impl.SendSnapshotTaken(channelID, snapshootTime, _currentUser.UserId, _currentUser.LoginName, Environment.MachineName, null);
            }
            catch (Exception)
            {
            }
        }
    }
}
