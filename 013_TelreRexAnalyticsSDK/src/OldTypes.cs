/*
 * Defines the older shape of the server status, where source statistics carry an integer
 * FramesInSecond, and converts it into the current ServerStatus. The conversion builds each
 * channel field by field. It carries FramesInSecond into FramesInSecondFractional and assigns
 * processors, working status, message bus, process status, start time and system info straight
 * across. Any missing part aborts the conversion and returns an empty status.
 */
using System.Linq;

namespace TelreRex.Analytics.SDK
{
  public sealed class ServerStatusOld : ServerStatusBase
  {
    public ChannelStatusOld[] Channels { get; set; }
  }

  /// <summary>
  /// Fields common to a channel; the conversion assigns these three directly onto the new
  /// ChannelStatus.
  /// </summary>
  public class ChannelStatusBase
  {
    public int AnalyticsChannelID { get; set; }
    public ProcessorStatus[] Processors { get; set; }
    public WorkingStatusInfo WorkingStatusInfo { get; set; }
  }

  public sealed class ChannelStatusOld : ChannelStatusBase
  {
    public TelreRexSourceStatusOld Source { get; set; }
  }

  public sealed class TelreRexSourceStatusOld : TelreRexSourceStatusBase
  {
    public TelreRexSourceStatisticsOld SourceStatistics { get; set; }
  }

  public sealed class TelreRexSourceStatisticsOld : TelreRexSourceStatisticsBase
  {
    /// <summary>
    /// Whole frames per second in the old format; the conversion assigns it to
    /// FramesInSecondFractional.
    /// </summary>
    public int FramesInSecond { get; set; }
  }

  public static class ServerStatusExtension
  {
    public static ServerStatus ToServerStatus(this ServerStatusOld old)
    {
      // Dereferences Source and SourceStatistics without checks; NullValidation has already
      // rejected any channel where either is null before Select calls this.
      ChannelStatus GetChannel(ChannelStatusOld channelStatusOld)
      {
        var statistics = channelStatusOld.Source.SourceStatistics;

        // Every statistic keeps its name except FramesInSecond, whose value goes into
        // FramesInSecondFractional, so an old value of 25 appears there as 25.
        return new ChannelStatus
        {
          AnalyticsChannelID = channelStatusOld.AnalyticsChannelID,
          Processors         = channelStatusOld.Processors,
          WorkingStatusInfo  = channelStatusOld.WorkingStatusInfo,
          Source = new TelreRexSourceStatus
          {
            FileVideoSourceStatistics = channelStatusOld.Source.FileVideoSourceStatistics,
            SourceStatistics = new TelreRexSourceStatistics
            {
              AverageTimeDecoding        = statistics.AverageTimeDecoding,
              CountDisposedFrames        = statistics.CountDisposedFrames,
              CountFrames                = statistics.CountFrames,
              CountQueue                 = statistics.CountQueue,
              CountReconnect             = statistics.CountReconnect,
              FramesInSecondFractional   = statistics.FramesInSecond,
              RealTimeLag                = statistics.RealTimeLag,
              SourceFramesInSecond       = statistics.SourceFramesInSecond
            }
          }
        };
      }

      // One null anywhere, even a single channel among many, returns an empty ServerStatus instead
      // of a partial conversion.
      if (NullValidation(old))
      {
        return new ServerStatus();
      }

      return new ServerStatus
      {
        Channels      = old.Channels.Select(GetChannel).ToArray(),
        MessageBus    = old.MessageBus,
        ProcessStatus = old.ProcessStatus,
        ServerStartTime = old.ServerStartTime,
        SystemInfo      = old.SystemInfo
      };
    }

    /// <summary>
    /// True when the object, its channel array, any channel, its source or source statistics, or
    /// any of the four top-level members is null.
    /// </summary>
    private static bool NullValidation(ServerStatusOld old)
      => old == null
      || old.Channels == null
      || old.Channels.Any(c => c == null || c.Source == null || c.Source.SourceStatistics == null)
      || old.MessageBus == null
      || old.ProcessStatus == null
      || old.ServerStartTime == null
      || old.SystemInfo == null;
  }
}
