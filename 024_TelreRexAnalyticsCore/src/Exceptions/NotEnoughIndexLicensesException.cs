using System;

namespace TelreRex.Analytics.Core.Exceptions
{
	/// <summary>
	/// The face index has no licence left for another person; shown as a 3DiVi "license not found!".
	/// </summary>
	public class NotEnoughIndexLicensesException : Exception
	{
		public NotEnoughIndexLicensesException(string message) : base(message)
		{ }
	}
}
