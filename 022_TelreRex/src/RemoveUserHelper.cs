/*
 * Turns the server's one-way user deletion request into a task that can be awaited. RemoveAsync
 * finds the user's position in the server's list and creates a helper that watches the connection
 * before the delete command is sent. It then awaits a completion source. The source finishes when
 * the user count drops, fails with ServerDisconnectedException on disconnect, or is canceled
 * through the token. Disposing the helper removes both event handlers and the cancellation
 * registration.
 */
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Messaging;
using TelreRex.Settings.Security;

namespace TelreRex
{
    internal class RemoveUserHelper : System.IDisposable
    {
        private readonly TaskCompletionSource<object> _completionSource = new TaskCompletionSource<object>();
        private readonly DirectConnectedServer _connection;
        private readonly CancellationTokenRegistration _cancellationRegistration;
        
        /// <summary>
        /// User count last seen; a later Users change with a smaller count is taken as the
        /// deletion.
        /// </summary>
        private int _usersCount;

        private RemoveUserHelper(DirectConnectedServer connection, CancellationToken cancellationToken)
        {
            _connection = connection;
            _usersCount = _connection.Security.UserCount;

            _connection.Disconnected += ConnectionOnDisconnected;
            _connection.Security.PropertyChanged += SecurityOnPropertyChanged;

            // Because each outcome uses a TrySet call, whichever of cancel, disconnect or removal
            // comes first decides the result and the others are ignored.
            _cancellationRegistration = cancellationToken.Register(() => _completionSource.TrySetCanceled());
        }

        private Task Await() => _completionSource.Task;

        public void Dispose()
        {
            _connection.Disconnected -= ConnectionOnDisconnected;
            _connection.Security.PropertyChanged -= SecurityOnPropertyChanged;
            _cancellationRegistration.Dispose();
        }

        #region Methods

        public static async Task RemoveAsync(DirectConnectedServer connection, int userID,
            CancellationToken cancellationToken)
        {
            var position = 0;
            // The delete command takes the user's position in the list, not the ID; an unknown ID
            // throws before anything is sent.
            if (!connection.Security.Users.TryGetUserById(userID, out _,out position))
                throw new UserNotFoundException(string.Empty, userID);
            
            // The helper and its handlers exist before the request goes out, so a fast response is
            // not missed.
            using (var helper = new RemoveUserHelper(connection, cancellationToken))
            {
                connection.SendRequest(new DeletePermanentUserCommand(position));
                await helper.Await();
            }
        }

        #endregion
        #region Events

        private void ConnectionOnDisconnected(object sender, DisconnectedEventArgs e)
        {
            _completionSource.TrySetException(new ServerDisconnectedException());
        }

        private void SecurityOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName != nameof(_connection.Security.Users)) return;
            
            if (_connection.Security.UserCount < _usersCount)
            {
                _completionSource.TrySetResult(null);
            }
            else
            {
                // A change that does not lower the count becomes the new baseline, so a later drop
                // is measured from the latest count.
                _usersCount = _connection.Security.UserCount;
            }
        }

        #endregion
    }
}
