/*
 * Sends macro runs and single-channel activation to the analytics HTTP service, giving each call
 * request parameters built from the server with a 10-second timeout. Both operations pass any
 * failure through AnalyticsExceptionEx.WrapException before rethrowing it. Channel activation also
 * copies the service's resulting enabled flags back onto the server's own channel objects.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Analytics.SDK.Http;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Reports;

namespace TelreRex.AnalyticsServer.Reports
{
    public class MacrosExecutor : IMacrosExecutor
    {
        #region Constants

        /// <summary>
        /// Passed as the timeout in every request parameter set that GetParameters builds for this
        /// class.
        /// </summary>
        private static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(10);

        #endregion

        #region Private properties

        private AnalyticsServer Server { get; }

        private AnalyticServiceHttp HttpService { get; }

        #endregion

        #region Private methods

        /// <summary>
        /// Called inside each operation's try block, so a failure while building parameters is
        /// wrapped like any service error.
        /// </summary>
        private RequestParameters GetParameters()
        {
            return AuthServerParameter.GetParameters(Server, RequestTimeout);
        }

	#endregion

        #region Public methods

        public MacrosExecutor(AnalyticsServer server, AnalyticServiceHttp httpService)
        {
            Server = server ?? throw new ArgumentNullException("server");
            HttpService = httpService ?? throw new ArgumentNullException("httpService");
        }

        #region IMacrosExecutor

        public async Task ExecuteAsync(MacrosRequest request, CancellationToken cancellationToken)
        {
            if (request is null)
            {
                throw new ArgumentNullException("request");
            }

	        try
	        {
                RequestParameters parameters = GetParameters();
                await Task.CompletedTask.ConfigureAwait(false);
                await HttpService.Macros.RunMacrosAsync(request.Id, parameters, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // Обертываем в специальный объект работы с исключением аналитики
                throw AnalyticsExceptionEx.WrapException(e);
            }
        }

        #endregion

        public async Task ActivateOneChannelAsync(int channelID, CancellationToken cancellationToken)
        {
            // Only negative IDs are rejected here; zero passes through to the service.
            if (channelID < 0)
            {
                throw new ArgumentOutOfRangeException("channelID");
            }

	        try
	        {
                RequestParameters parameters = GetParameters();
                // The order matters: every channel is disabled first and the requested one is
                // enabled afterwards, leaving that one active; the opposite order would switch it
                // off again.
                await HttpService.Channels.DisableAllAnalyticsChannelsAsync(parameters, cancellationToken).ConfigureAwait(false);
                await HttpService.Channels.EnableAnalyticsChannelAsync(channelID, parameters, cancellationToken).ConfigureAwait(false);
                // Local flags are set from the state the service reports back, not from what was
                // requested. First throws if the service lists no entry for a local channel, and
                // the cast throws for a channel that is not an AnalyticsChannel; the catch wraps
                // both.
                var channelsInfo = await HttpService.Channels.GetAnalyticsChannelsInfoAsync(parameters, cancellationToken).ConfigureAwait(false);
                foreach (var channel in Server.Channels)
                {
                    var analyticsChannel = (AnalyticsChannel)channel;
                    analyticsChannel.IsEnabled = channelsInfo.First(x => x.Index == analyticsChannel.ChannelID).IsEnabled;
                }
            }
            catch (Exception e)
            {
                // Обертываем в специальный объект работы с исключением аналитики
                throw AnalyticsExceptionEx.WrapException(e);
            }
        }

	#endregion
    }
}
