/*
 * Builds the stored user-message command for a taken snapshot. The event details are serialized
 * into a JSON payload, which is then wrapped together with the format version, the message type
 * and the channel.
 */
using System;
using System.Text.Json;

namespace TelreRex.Messaging
{
    internal static class UserMessageCommandsFactory
    {
        internal const byte ActualVersion = 2;

        public static ISerializableCommand CreateSnapshotTakenCommand(byte channel, DateTime snapshootTime,
            TelreRex.Enterprise.Domain.Shared.UserId? userId,
            string userName, string machineName, string description)
        {
            SnapshotTakenCommandDescription data = new SnapshotTakenCommandDescription(snapshootTime, userId, userName, machineName, description);

            string json = JsonSerializer.Serialize(data, BuildOptions());
            return new StoreUserMessageCommand(ActualVersion, (byte)MessageTypes.SnapshotTaken, channel, json);
        }

        internal enum MessageTypes : byte
        {
            /// <summary>
            /// Cast to a byte for the command, so SnapshotTaken is sent as 0.
            /// </summary>
            SnapshotTaken
        }

        public record UserNameDescription(string UserName);

        public record SnapshotTakenCommandDescription(DateTime Time, TelreRex.Enterprise.Domain.Shared.UserId? UserId, string UserName, string MachineName, string Description);

        /// <summary>
        /// Web defaults give camelCase property names, and null values, such as a missing UserId,
        /// are left out of the JSON. A new options object is created on each call.
        /// </summary>
        internal static JsonSerializerOptions BuildOptions()
        {
            return new JsonSerializerOptions(JsonSerializerDefaults.Web)
            {
                DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull
            };
        }
    }
}
