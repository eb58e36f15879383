/*
 * Log record of a user's player report. The factory copies the camera filters, misc mask, export
 * flag and time order from the report's log data and turns its two pairs of bounds into time
 * ranges.
 */
using System;
using System.Collections.Generic;

using JetBrains.Annotations;

using TelreRex.Archive;
using TelreRex.Enterprise.Domain.Shared;
using TimeRange = TelreRex.Enterprise.Domain.Shared.TimeRange;

namespace TelreRex.Messaging
{
	[PublicAPI]
	public class UserActionPlayerReportMessage : UserActionMessage
	{
		/// <summary>
		/// Starts as an empty array, so the property is not null before the factory assigns it.
		/// </summary>
		public IReadOnlyList<PlayerFilter> Cameras { get; internal set; } = Array.Empty<PlayerFilter>();

		public PlayerMiscMask MiscMask { get; internal set; }

		public bool IsExport { get; internal set; }

		public PlayerReportTimeOrder TimeOrder { get; internal set; }

		public TimeRange WatchingRange { get; internal set; }

		public TimeRange ReportRange { get; internal set; }

		internal static UserActionPlayerReportMessage Create(UserActionPlayerReport message)
		{
			var result = Create<UserActionPlayerReportMessage>(message);
			result.Cameras = message.LogData.Cameras;
			result.MiscMask = message.LogData.MiscMask;
			result.IsExport = message.LogData.IsExport;
			result.TimeOrder = message.LogData.TimeOrder;
			// The watching range comes from RangeMin and RangeMax, and the report range comes from
			// ReportBegin and ReportEnd.
			result.WatchingRange = new TimeRange(message.LogData.RangeMin, message.LogData.RangeMax);
			result.ReportRange = new TimeRange(message.LogData.ReportBegin, message.LogData.ReportEnd);

			return result;
		}
	}
}
