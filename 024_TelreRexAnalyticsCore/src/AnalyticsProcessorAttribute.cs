/*
 * Marks a class with a non-null string identifier that reflection reads to register it; only one
 * is allowed per class, and subclasses don't inherit it.
 */
using System;

namespace TelreRex.Analytics.Core
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class AnalyticsProcessorAttribute : Attribute
    {
        public string Identifier { get; }

        public AnalyticsProcessorAttribute(string identifier)
        {
            Identifier = identifier ?? throw new ArgumentNullException(nameof(identifier));
        }
    }
}
