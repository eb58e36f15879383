/*
 * Request for QR verification events by id, with an images flag set after construction. Events
 * starts as null.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace TelreRex.Analytics.Core
{
	public class GetQrVerificationEventsRequest : AuthorizedRequest
	{
        public IReadOnlyList<Guid> Events { get; set; }
        public bool WithImages { get; set; }

        public GetQrVerificationEventsRequest([NotNull] AuthorizedUser user)
            : base(user)
        {
        }
	}
}
