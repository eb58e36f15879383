/*
 * Extension methods that turn one call on a connection into one command passed to SendRequest;
 * each returns void, so none waits for or hands back a reply.
 */
using JetBrains.Annotations;
using TelreRex.Enterprise.Domain.Shared;
using TelreRex.Messaging;
using System;

namespace TelreRex
{
    public static class ConnectionExtensions
    {
        public static void UpdateServerTime(this ConnectionBase connection)
        {
            // Sends a time request and returns at once.
            var command = GetCommand.Time;
            connection.SendRequest(command);
        }

        [Obsolete("Method is not recommended to use")]
        public static void UpdateSetting(this ConnectionBase connection, string settingName, string settingValue)
        {
            var command = new SetCommand(settingName, settingValue);
            connection.SendRequest(command);
        }

        [Obsolete("Method is not recommended to use")]
        public static void RemoveSetting(this ConnectionBase connection, string settingName)
        {
            var command = new UnsetCommand(settingName);
            connection.SendRequest(command);
        }

        [Obsolete("Method is not recommended to use")]
        public static void ReadSetting(this ConnectionBase connection, string settingName)
        {
            // Only the request is sent; the setting's value is not returned here.
            var command = new GetCommand(settingName);
            connection.SendRequest(command);
        }

        [Obsolete("Method is not recommended to use")]
        public static void UpdateFirmware(this ConnectionBase connection, byte[] firmware)
        {
            // The whole firmware image goes into one command.
            var command = new UpdateFirmwareCommand(firmware);
            connection.SendRequest(command);
        }

        public static void SendSnapshotTaken(
            this ConnectionBase connection,
            int channel,
            DateTime snapshootTime,
            UserId? userId,
            [CanBeNull] string userName,
            string machineName,
            [CanBeNull] string description)
        {
            // The channel number is cast to byte, so values above 255 wrap, e.g. 257 becomes 1;
            // userName and description may be null.
            var command = UserMessageCommandsFactory.CreateSnapshotTakenCommand((byte)channel, snapshootTime, userId, userName, machineName, description);
            connection.SendRequest(command);
        }

    }
}
