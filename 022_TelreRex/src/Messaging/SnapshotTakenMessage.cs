/*
 * Log record of a snapshot taken on a channel that holds the time, an optional user id, the
 * machine name and a description. The factory starts from any ILogEntryBase rather than a
 * LogEntry.
 */
using System;

using JetBrains.Annotations;

using TelreRex.Enterprise.Domain.Shared;

namespace TelreRex.Messaging
{
	[PublicAPI]
	public class SnapshotTakenMessage : LogMessage
	{
		public int Channel { get; private set; }
		public DateTime SnapshootTime { get; private set; }
		public UserId? UserId { get; private set; }
		public string MachineName { get; private set; }
		public string Description { get; private set; }

		internal static SnapshotTakenMessage Create(ILogEntryBase msg, int channel, DateTime time, UserId? userId, string machineName, string description)
		{
			var result = Create<SnapshotTakenMessage>(msg);
			result.Channel = channel;
			result.SnapshootTime = time;
			result.UserId = userId;
			result.MachineName = machineName;
			// A null description is stored as an empty string, so this property never returns
			// null.
			result.Description = description ?? string.Empty;

			return result;
		}	
	}
}
