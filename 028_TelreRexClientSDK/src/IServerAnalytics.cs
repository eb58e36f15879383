/*
 * Entry point to a server's analytics: a factory for realtime subscriptions and one accessor per
 * feature, from reports and recognizers to conditions, checkpoints, macros and compound events.
 */
namespace TelreRex.Client.SDK;

public interface IServerAnalytics
{
    IRealtimeAnalyticsSubscription CreateSubscription();

    IReportBuilder ReportsBuilder { get; }
    IFaceRecognition FaceRecognition { get; }
    IWagonRecognition WagonRecognition { get; }
    ICarRecognition CarRecognition { get; }
    IParking Parking { get; }
    IRepeatedPassage RepeatedPassage { get; }
    ICodeRecognition CodeRecognition { get; }
    ICovidVerification CovidVerification { get; }
    IBasicEventsSearch BasicEventsSearch { get; }
    
    IChannelsGroups ChannelsGroups { get; }
    IServerConditions ServerConditions { get; }
    IPersonCheckpoints PersonCheckpointSettings { get; }
    IMacrosExecutor MacrosExecutor { get; }
    
    ICompoundEvents CompoundEvents { get; }
}
