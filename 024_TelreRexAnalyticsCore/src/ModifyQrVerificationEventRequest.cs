/*
 * Request to change the text of one QR verification event. NewText may be null, and Event is
 * Guid.Empty until set.
 */
using System;
using JetBrains.Annotations;

namespace TelreRex.Analytics.Core
{
	public class ModifyQrVerificationEventRequest : AuthorizedRequest
	{
		public Guid Event { get; set; }
	    [CanBeNull] public string NewText { get; set; }

	    public ModifyQrVerificationEventRequest([NotNull] AuthorizedUser user)
            : base(user)
        {
        }
    }
}
