/*
 * Message-only exception; PipelineFailedDescriptions maps it to the license-not-found text.
 */
using System;

namespace TelreRex.Analytics.Core.Exceptions
{
	public class NotEnoughLicensesException : Exception
	{
		public NotEnoughLicensesException(string message) : base(message)
		{ }
	}
}
