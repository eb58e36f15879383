/*
 * Reads the identifier from the first AnalyticsProcessorAttribute declared directly on a processor
 * type, and returns null when there is none.
 */
using System.Linq;

namespace TelreRex.Analytics.Core.Helpers
{
    public static class ProcessorAssist
    {
        public static string? GetEngineName<TProcessor>()
            where TProcessor : IAnalyticsProcessor
        {
            return typeof(TProcessor).GetCustomAttributes(inherit: false)
                .OfType<AnalyticsProcessorAttribute>()
                .FirstOrDefault()?.Identifier;
        }
    }
}
