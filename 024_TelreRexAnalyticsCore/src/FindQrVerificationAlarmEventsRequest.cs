/*
 * Query for QR verification alarm events. The time range, sort order and count are optional and
 * can be set after construction.
 */
using System;
using JetBrains.Annotations;

namespace TelreRex.Analytics.Core
{
	public class FindQrVerificationAlarmEventsRequest : AuthorizedRequest
	{
		public DateTime? StartTime { get; set; }

		public DateTime? EndTime { get; set; }

		public bool? OrderByDescending { get; set; }

		public int? Count { get; set; }

        public FindQrVerificationAlarmEventsRequest([NotNull] AuthorizedUser user)
            : base(user)
        {
        }
	}
}
