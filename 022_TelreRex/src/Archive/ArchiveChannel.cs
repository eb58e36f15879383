using JetBrains.Annotations;

namespace TelreRex.Archive;

/// <summary>
/// What the archive player plays of one channel: records, alarms, motion, audio and analytics.
/// </summary>
[PublicAPI]
public class ArchiveChannel : IEquatable<ArchiveChannel>
{
	public ArchiveChannel(int channelID)
	{
		ChannelID = channelID;
	}

	public int ChannelID { get; }

	public bool IsPlayRecord { get; set; }

	public bool IsPlayAlarm { get; set; }

	public bool IsPlayMotion { get; set; }

	public bool IsPlayAudio { get; set; }

	public AnalyticsPlayMode AnalyticsPlayMode { get; set; }

	/// <summary>
	/// When exporting: the gap between the frames taken, and between alarm frames.
	/// </summary>
	public TimeSpan TimeGapForExport { get; set; }

	public TimeSpan AlarmTimeGapForExport { get; set; }

	public bool HasPlayModes() => IsPlayRecord || IsPlayAlarm || IsPlayMotion || IsPlayAudio || AnalyticsPlayMode != AnalyticsPlayMode.None;

	public void CopyTo([NotNull] ArchiveChannel other)
	{
		other.IsPlayRecord = IsPlayRecord;
		other.IsPlayAlarm = IsPlayAlarm;
		other.IsPlayMotion = IsPlayMotion;
		other.IsPlayAudio = IsPlayAudio;
		other.AnalyticsPlayMode = AnalyticsPlayMode;
		other.TimeGapForExport = TimeGapForExport;
		other.AlarmTimeGapForExport = AlarmTimeGapForExport;
	}

	public bool Equals(ArchiveChannel other)
		=> other is not null && ChannelID == other.ChannelID && IsPlayRecord == other.IsPlayRecord && IsPlayAlarm == other.IsPlayAlarm
		   && IsPlayMotion == other.IsPlayMotion && IsPlayAudio == other.IsPlayAudio && AnalyticsPlayMode == other.AnalyticsPlayMode
		   && TimeGapForExport == other.TimeGapForExport && AlarmTimeGapForExport == other.AlarmTimeGapForExport;

	public override bool Equals(object obj) => Equals(obj as ArchiveChannel);

	public override int GetHashCode() => ChannelID;
}
