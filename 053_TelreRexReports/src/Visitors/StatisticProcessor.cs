/*
 * Turns a UniquePersonReportResponse into per-channel time series. Process creates one
 * VisitorsChannelReport for each distinct SourceMarker among the appearances, resolving its
 * channel through IChannelsProvider. It then walks from StartTime towards EndTime in Interval
 * steps, producing one StatsPerInterval per step. Each step holds unique and total counts and, for
 * channels with estimation data, optional counts by age range, emotion and gender. The response is
 * only read, so Process can be called repeatedly with different filters.
 */
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Reports;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelreRex.Reports.Visitors
{
    public class StatisticProcessor
    {
        private IChannelsProvider ChannelsProvider { get; }

        public UniquePersonReportResponse ResponseStats { get; }

        public StatisticProcessor(IChannelsProvider channelsProvider, UniquePersonReportResponse responseStats)
        {
            this.ChannelsProvider = channelsProvider ?? throw new ArgumentNullException(nameof(channelsProvider));
            this.ResponseStats = responseStats ?? throw new ArgumentNullException(nameof(responseStats));
        }

        public IReadOnlyList<VisitorsChannelReport> Process(Emotion[] emotions = null, Gender[] genders = null, AgeRange[] ageRanges = null, bool estimatesByUnique = true, bool withoutExclusion = true)
        {
            var startTime = ResponseStats.StartTime;
            var endTime = ResponseStats.EndTime;
            var interval = ResponseStats.Interval;

            // Grouping by SourceMarker and taking each group's first appearance yields one report
            // per channel, in the order the markers first appear.
            var result = ResponseStats.Appearances
                .GroupBy(p => p.SourceMarker)
                .Select(g => g.First())
                .Select(x => new VisitorsChannelReport
                {
                    Channel = ChannelsProvider.FindAnyChannel(x.SourceMarker)
                })
                .ToList();

            foreach (var stats in result)
            {
                // A channel counts as an estimate channel when any of its appearances carries an
                // Estimation. Otherwise its breakdown dictionaries stay at zero.
                var isEstimate = ResponseStats.Appearances
                    .Where(x => x.SourceMarker == stats.Channel.UniqueMarker)
                    .Any(x => x.Estimation != null);

                var statsPerIntervals = Array.Empty<StatsPerInterval>().ToList();
                var time = startTime;

                // Interval must be positive for this loop to advance. The last bucket can run past
                // EndTime: a 10:00 start, 12:30 end and 1-hour interval give buckets at 10, 11 and
                // 12, and the last one counts appearances up to 13:00.
                while (time < endTime)
                {
                    // Each breakdown stays null when its filter array is null. Otherwise it starts
                    // with every requested key at zero. Duplicate keys in a filter array make
                    // ToDictionary throw.
                    Dictionary<Gender, int> statsDictionaryByGenders = null;
                    Dictionary<AgeRange, int> statsDictionaryByAges = null;
                    Dictionary<Emotion, int> statsDictionaryByEmotions = null;

                    if (genders != null)
                    {
                        statsDictionaryByGenders = genders.ToDictionary(x => x, x => 0);
                    }

                    if (ageRanges != null)
                    {
                        statsDictionaryByAges = ageRanges.ToDictionary(x => x, x => 0);
                    }

                    if (emotions != null)
                    {
                        statsDictionaryByEmotions = emotions.ToDictionary(x => x, x => 0);
                    }

                    // Buckets are half-open, so an appearance starting exactly at time + interval
                    // falls into the next bucket.
                    var totalByTimeSpan =
                        ResponseStats.Appearances.Where(x => x.StartTime >= time && x.StartTime < (time.Add(interval)));

                    // When withoutExclusion is true, appearances flagged IsInExclusionList are
                    // dropped from the total and unique counts. The age, emotion and gender counts
                    // below do not apply this filter.
                    if (withoutExclusion)
                    {
                        totalByTimeSpan = totalByTimeSpan.Where(x => !x.Unique.IsInExclusionList);
                    }

                    var uniqueByTimeSpan =
                        ResponseStats.Appearances.Where(x => x.StartTime >= time && x.StartTime < (time.Add(interval)))
                            .Where(x => x.Unique.IsUnique);

                    if (withoutExclusion)
                    {
                        uniqueByTimeSpan = uniqueByTimeSpan.Where(x => !x.Unique.IsInExclusionList);
                    }

                    if (isEstimate)
                    {
                        if (ageRanges != null)
                        {
                            statsDictionaryByAges = ageRanges.ToDictionary(x => x, x => 0);

                            foreach (var key in (statsDictionaryByAges.Keys).ToList())
                            {
                                var filtered = ResponseStats.Appearances
                                        .Where(x => x.StartTime >= time && x.StartTime < (time.Add(interval)))
                                        .Where(x => x.Estimation != null && x.Estimation.Age > key.StartAge.GetValueOrDefault(0)
                                                    && x.Estimation.Age <= key.EndAge.GetValueOrDefault(255));

                                // With estimatesByUnique, each breakdown counts only appearances
                                // marked IsUnique, matching the unique count rather than the
                                // total.
                                if (estimatesByUnique)
                                {
                                    filtered = filtered.Where(x => x.Unique.IsUnique);
                                }

                                statsDictionaryByAges[key] = filtered
                                    .Count(x => x.SourceMarker == stats.Channel.UniqueMarker);
                            }
                        }

                        if (emotions != null)
                        {
                            foreach (var key in statsDictionaryByEmotions.Keys.ToList())
                            {
                                var filtered = ResponseStats.Appearances
                                    .Where(x => x.StartTime >= time && x.StartTime < (time.Add(interval)))
                                    .Where(x => x.Estimation != null && x.Estimation.Emotion == key && x.Estimation.Emotion != Emotion.None);

                                if (estimatesByUnique)
                                {
                                    filtered = filtered.Where(x => x.Unique.IsUnique);
                                }

                                statsDictionaryByEmotions[key] = filtered
                                    .Count(x => x.SourceMarker == stats.Channel.UniqueMarker);
                            }
                        }

                        if (genders != null)
                        {
                            foreach (var key in statsDictionaryByGenders.Keys.ToList())
                            {
                                var filtered = ResponseStats.Appearances
                                    .Where(x => x.StartTime >= time && x.StartTime < (time.Add(interval)))
                                    .Where(x => x.Estimation != null && x.Estimation.Gender == key && x.Estimation.Gender != 0);

                                if (estimatesByUnique)
                                {
                                    filtered = filtered.Where(x => x.Unique.IsUnique);
                                }

                                statsDictionaryByGenders[key] = filtered
                                    .Count(x => x.SourceMarker == stats.Channel.UniqueMarker);
                            }
                        }
                    }

                    // The total and unique queries are lazy and capture the loop variable time.
                    // They are counted here, before time advances, so they use this bucket's
                    // bounds. Each Count scans Appearances again.
                    var stat = new StatsPerInterval
                    {
                        Time = time,
                        Interval = interval,
                        UniqueCount = uniqueByTimeSpan.Count(x => x.SourceMarker == stats.Channel.UniqueMarker),
                        TotalCount = totalByTimeSpan.Count(x => x.SourceMarker == stats.Channel.UniqueMarker),
                        AgesDictionary = statsDictionaryByAges,
                        EmotionsDictionary = statsDictionaryByEmotions,
                        GendersDictionary = statsDictionaryByGenders
                    };

                    statsPerIntervals.Add(stat);

                    time += interval;
                }

                // The list and flag are written back onto the report created earlier, so the
                // returned list carries the results.
                stats.Result = statsPerIntervals;
                stats.IsEstimate = isEstimate;
            }

            return result;
        }
    }
}
