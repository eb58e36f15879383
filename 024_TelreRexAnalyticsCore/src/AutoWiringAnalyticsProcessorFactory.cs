/*
 * Creates analytics processors by string identifier. The base scan keeps only types that implement
 * IAnalyticsProcessor and carry the processor attribute, keyed by the attribute's identifier.
 * CreateAnalyticsProcessor checks the key, then invokes the stored constructor delegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TelreRex.Analytics.Core
{
    public class AutoWiringAnalyticsProcessorFactory : AutoWiringFactory, IAnalyticsProcessorFactory
    {
        public AutoWiringAnalyticsProcessorFactory(Func<Type, object> resolve) : base(resolve)
        {
        }

        protected override IEnumerable<KeyValuePair<string, Type>> GetTypesFromAssembly(Assembly assembly)
        {
            return assembly.GetTypes()
                .Where(type => typeof(IAnalyticsProcessor).IsAssignableFrom(type))
                .Select(type => new { type, attribute = type.GetCustomAttribute<AnalyticsProcessorAttribute>() })
                .Where(a => a.attribute != null)
                .Select(a => new KeyValuePair<string, Type>(a.attribute.Identifier, a.type));
        }

        public IAnalyticsProcessor CreateAnalyticsProcessor(string processorID)
        {
            // An unknown key gives a plain Exception naming the key, rather than the
            // KeyNotFoundException CreateInstance would throw.
            if (IsKnown(processorID) == false)
            {
                throw new Exception($"Unknown {nameof(processorID)}: {processorID}!");
            }

            return (IAnalyticsProcessor)CreateInstance(processorID);
        }
    }
}
