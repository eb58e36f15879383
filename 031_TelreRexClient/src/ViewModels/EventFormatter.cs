/*
 * Turns a LogMessage into LogMessageData for display, or returns null when no description can be
 * built. A TemporarySettingsLogMessage is unwrapped only to choose the source. Camera messages are
 * resolved to their server through the channel's host and port, and the other messages through
 * Source. The description comes from ServerLogMessageDescriptionBuilder, using a camera-name
 * function chosen by realtime mode and message type.
 */
using TelreRex.Client.SDK;
using TelreRex.ClientCore.Helpers;

using System;
using System.Collections.Generic;

namespace TelreRex.Client.ViewModels
{
    public class EventFormatter
    {
        #region Properties

        private IChannelsProvider ChannelsProvider { get; }
        private IServerProvider ServerProvider { get; }

        #endregion

        public EventFormatter(IChannelsProvider channelsProvider, IServerProvider serverProvider)
        {
            ChannelsProvider = channelsProvider ?? throw new ArgumentNullException(nameof(channelsProvider));
            ServerProvider = serverProvider ?? throw new ArgumentNullException(nameof(serverProvider));

            // The builder receives a channel lookup and the local function below. That function
            // reads ServerProvider when it is called, which is why ServerProvider is assigned
            // first.
            _descriptionBuilder = new ServerLogMessageDescriptionBuilder(
                ChannelsProvider.FindAnyChannel,
                FindAutomationUserEvents);

            // Finds the server for the marker and returns AutomationHelper's macro list for it.
            IReadOnlyList<IAutomationUserEvent> FindAutomationUserEvents(Marker marker)
            {
                var server = ServerProvider.FindServer(marker);
                return AutomationHelper.GetMacrosListSafeAndWithUIThreadBlocking(server);
            }
        }

        public LogMessageData Map(LogMessage logMessage, bool isRealtime)
        {
            // Only the source lookup uses the unwrapped message. The camera-name choice, the
            // description and the timestamp use the original logMessage.
            var internalLogMessage = logMessage;
            if (internalLogMessage is TemporarySettingsLogMessage temporarySettingsLogMessage)
            {
                internalLogMessage = temporarySettingsLogMessage.LogMessage;
            }

            var data = internalLogMessage switch
            {
                CameraLogMessage cameraLogMessage => CreateMapDataForCamera(cameraLogMessage.Source),
                _ => CreateMapDataForServer()
            };

            // Realtime messages name cameras with BuildCamNameWithCurrentIpAddress and archive
            // messages with BuildCamName. User action messages always use BuildCamName.
            Func<Marker, string> cam_name = isRealtime ? _descriptionBuilder.BuildCamNameWithCurrentIpAddress : _descriptionBuilder.BuildCamName;
            if (logMessage is UserActionLogMessage)
            {
                cam_name = _descriptionBuilder.BuildCamName;
            }

            var description = _descriptionBuilder.BuildDescription(logMessage, cam_name);

            // The server lookup has already run by this point. Callers must handle null for
            // messages without a description.
            if (string.IsNullOrEmpty(description))
            {
                return null;
            }

            data.Description = description;
            data.CanInteract = true;
            data.Timestamp = logMessage.Timestamp;

            return data;

            LogMessageData CreateMapDataForServer()
            {
                var serverMarker = logMessage.Source;
                var server = ServerProvider.FindServer(serverMarker);
                var result = CreateMapData(server, serverMarker);
                // Server-sourced entries get a -5 second TimestampShift; camera entries keep the
                // default shift.
                result.TimestampShift = -TimeSpan.FromSeconds(5);
                return result;
            }

            LogMessageData CreateMapDataForCamera(Marker channelMarker)
            {
                // Builds the server marker from the channel's server type, host and port, falling
                // back to 7000 when the channel has no port.
                var serverMarker = Marker.ForServer(channelMarker.ServerType, channelMarker.Host, channelMarker.Port ?? 7000);
                var server = ServerProvider.FindServer(serverMarker);
                return CreateMapData(server, serverMarker);
            }

            // A missing server gives an empty SourceName. This branch tests the original
            // logMessage, so a wrapped AccessDeniedLogMessage takes the general branch.
            LogMessageData CreateMapData(IServer server, Marker serverMarker)
            {
                if (logMessage is AccessDeniedLogMessage accessDeniedEvent)
                {
                    return new LogMessageData(serverMarker, logMessage)
                    {
                        SourceName = server?.Name ?? string.Empty,
                        Host = accessDeniedEvent.Host,
                        UserName = accessDeniedEvent.UserName.Trim('"'),
                    };
                }

                return new LogMessageData(serverMarker, logMessage)
                {
                    SourceName = server?.Name ?? string.Empty,
                    Host = logMessage.SenderAddress,
                    UserName = logMessage.SenderName,
                };
            }
        }

        #region Fields

        /// <summary>
        /// Built once in the constructor and reused for every Map call.
        /// </summary>
        private readonly ServerLogMessageDescriptionBuilder _descriptionBuilder;

        #endregion
    }
}
