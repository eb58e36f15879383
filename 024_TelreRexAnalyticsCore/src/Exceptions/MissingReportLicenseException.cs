/*
 * Exception that can be created with or without a message.
 */
using System;

namespace TelreRex.Analytics.Core.Exceptions
{
    public class MissingReportLicenseException : Exception
    {
        public MissingReportLicenseException() { }
        public MissingReportLicenseException(string message) : base(message) { }
    }
}
