/*
 * Marks a class with a non-null URI scheme it supports; the attribute may repeat to list several
 * schemes, and subclasses don't inherit it.
 */
using System;

namespace TelreRex.Analytics.Core
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class UriVideoSourceAttribute : Attribute
    {
        public string SupportedUriScheme { get; }

        public UriVideoSourceAttribute(string supportedUriScheme)
        {
            SupportedUriScheme = supportedUriScheme ?? throw new ArgumentNullException(nameof(supportedUriScheme));
        }
    }
}
