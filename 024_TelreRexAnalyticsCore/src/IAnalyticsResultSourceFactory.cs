/*
 * A contract for checking whether a channel is served by an analytics result source and for
 * creating one from its source section.
 */
using TelreRex.Analytics.Core.Configuration;

namespace TelreRex.Analytics.Core
{
    public interface IAnalyticsResultSourceFactory
    {
        Boolean IsAnalyticsResultSource(Channel channel);
        IAnalyticsResultSource CreateAnalyticsResultSource(SourceSection sourceConfiguration);
    }
}
