/*
 * Reads a channel's camera password from the server settings: it checks setup permission, sends a
 * get for the channel's password key, and waits for a value reply with that exact key, a
 * disconnect, or cancellation.
 */
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Messaging;
using TelreRex.Utils;

namespace TelreRex
{
    public static class TelreRexChannelExtensions
    {
        /// <summary> Запрашивает пароль камеры </summary>
        public static async Task<string> GetChannelPasswordAsync(TelreRexChannel channel, CancellationToken cancellationToken)
        {
            if (!channel.CanSetup)
            {
                throw new ConfigurePermissionException();
            }

            // For channel 3 the key is video.input.[3].cam_password; the reply handler matches on
            // this same string.
            var settingName = string.Format("video.input.[{0}].cam_password", channel.ChannelID);
            var tcs = new TaskCompletionSource<string>();
            await using var @_ = cancellationToken.TrySetCanceled(tcs);
            var context = channel.Server;
            context.NewServerMessage += OnNewServerMessage;
            context.Disconnected += OnDisconnected;
            try
            {
                // Unlike AutomationHelper, a send failure is thrown straight out; finally still
                // unhooks both handlers.
                context.SendRequest(new GetCommand(settingName));
                return await tcs.Task.ConfigureAwait(false);
            }
            finally
            {
                context.NewServerMessage -= OnNewServerMessage;
                context.Disconnected -= OnDisconnected;
            }

            void OnDisconnected(object sender, DisconnectedEventArgs e)
            {
                tcs.TrySetException(new ServerDisconnectedException());
            }

            void OnNewServerMessage(object sender, TelreRexMessage msg)
            {
                if (msg is ValueReply value && value.Key == settingName)
                {
                    // Surrounding double quotes are stripped, so a quoted reply value of abc
                    // yields abc.
                    tcs.TrySetResult(value.Value.Trim('"'));
                }
            }
        }
    }
}
