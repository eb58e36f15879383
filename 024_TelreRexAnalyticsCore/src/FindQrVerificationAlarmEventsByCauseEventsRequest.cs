/*
 * Query for QR verification alarms caused by given events within an optional time range. Every
 * value is fixed at construction.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace TelreRex.Analytics.Core
{
	public class FindQrVerificationAlarmEventsByCauseEventsRequest : AuthorizedRequest
	{
		public DateTime? StartTime { get; }

		public DateTime? EndTime { get; }

		public IReadOnlyList<Guid> CauseEventsIds { get; }

		public FindQrVerificationAlarmEventsByCauseEventsRequest([NotNull] AuthorizedUser user, DateTime? startTime, DateTime? endTime, IReadOnlyList<Guid> causeEventsIds)
            : base(user)
        {
            StartTime = startTime;
            EndTime = endTime;
            // A null id list becomes an empty array, so readers never see null here.
            CauseEventsIds = causeEventsIds ?? Array.Empty<Guid>();
        }
	}
}
