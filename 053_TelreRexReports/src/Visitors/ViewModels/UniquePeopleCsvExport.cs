/*
 * Writes a semicolon-separated UTF-8 table of unique and total visitor counts per time interval,
 * with one column group per channel and an all-channels group when there are several channels. The
 * header is built first from channel names and, when any report is an estimate, from every gender,
 * age range and emotion key found. Data rows then repeat that column order, indexing each
 * channel's Result and the overall list by row position. Nothing is written when there are no
 * channel reports or when FileHelper.IsFileUnLocked returns false.
 */
using System.IO;
using System.Text;
using TelreRex.Client;
using TelreRex.Client.SDK.Reports;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using TelreRex.Client.Visitors.Helpers;
using TelreRex.UICommon;
using TelreRex.UICommon.Helpers;

namespace TelreRex.Reports.Visitors.ViewModels
{
    public class UniquePeopleCsvExport : IEventsExport
    {
        private IReadOnlyList<VisitorsChannelReport> Statistics { get; set; }

        private IReadOnlyList<StatsPerInterval> OverallStatistics { get; }

        public UniquePeopleCsvExport(IReadOnlyList<VisitorsChannelReport> statistics, IReadOnlyList<StatsPerInterval> overall)
        {
            Statistics = statistics ?? throw new ArgumentNullException(nameof(statistics));
            OverallStatistics = overall ?? throw new ArgumentNullException(nameof(overall));
        }

        public Task SaveAsync(string filePath, CancellationToken cancellationToken, ImageFileFormat imageFormat)
        {
            if (Statistics.Count == 0)
            {
                return Task.CompletedTask;
            }

            // One estimate report is enough to add trait columns to every channel group, so all
            // groups keep the same width.
            bool isEstimate = Statistics.Any(x => x.IsEstimate);
            // The all-channels group is added only when there are two or more channel reports.
            bool isEstimateOverall = Statistics.Count > 1;

            var sb = new StringBuilder();
            sb.Append("Время;");

            // Each trait list is the union of keys over every interval of every channel,
            // deduplicated in first-seen order. It fixes the column order for the header and for
            // every row.
            List<Gender> gendersTraits = Statistics
                .SelectMany(x => x.Result.SelectMany(y => y.GendersDictionary.Keys))
                .Distinct()
                .ToList();

            List<AgeRange> agesTraits = Statistics
                .SelectMany(x => x.Result.SelectMany(y => y.AgesDictionary.Keys))
                .Distinct()
                .ToList();

            List<Emotion> emotionsTraits = Statistics
                .SelectMany(x => x.Result.SelectMany(y => y.EmotionsDictionary.Keys))
                .Distinct()
                .ToList();

            // With two channels, one gender, two age ranges and one emotion, each group has 2 + 1
            // + 2 + 1 = 6 columns. An estimate header then has 1 + 6 + 6 + 6 = 19 fields, and the
            // last 6 are for all channels.
            foreach (VisitorsChannelReport item in Statistics)
            {
                sb.Append($"Уникальные ({item.Channel.Name});");
                sb.Append($"Всего ({item.Channel.Name});");

                if (isEstimate)
                {
                    foreach (Gender gender in gendersTraits)
                    {
                        sb.Append($"{FaceEstimationViewModel.GetFriendlyName(gender)} ({item.Channel.Name});");
                    }

                    foreach (AgeRange age in agesTraits)
                    {
                        sb.Append($"{NamingHelpers.GetFriendlyName(age)} ({item.Channel.Name});");
                    }

                    foreach (Emotion emotion in emotionsTraits)
                    {
                        sb.Append($"{FaceEstimationViewModel.GetFriendlyName(emotion)} ({item.Channel.Name});");
                    }
                }
            }

            if (isEstimateOverall)
            {
                sb.Append("Уникальные (Все каналы);");
                sb.Append("Всего (Все каналы);");

                if (isEstimate)
                {
                    foreach (Gender gender in gendersTraits)
                    {
                        sb.Append($"{FaceEstimationViewModel.GetFriendlyName(gender)} (Все каналы);");
                    }

                    foreach (AgeRange age in agesTraits)
                    {
                        sb.Append($"{NamingHelpers.GetFriendlyName(age)} (Все каналы);");
                    }

                    foreach (Emotion emotion in emotionsTraits)
                    {
                        sb.Append($"{FaceEstimationViewModel.GetFriendlyName(emotion)} (Все каналы);");
                    }
                }
            }

            // The row count is the number of distinct interval times across channels. Row i takes
            // its time from the first channel's entry i, so every channel's Result and
            // OverallStatistics are expected to hold that many entries in the same order.
            int maxCount = Statistics
                .SelectMany(x => x.Result.Select(y => y.Time))
                .Distinct()
                .Count();

            for (int i = 0; i < maxCount; i++)
            {
                // Because each row starts with a line break, the file has no trailing newline.
                // Every field, including the last, ends with a semicolon.
                sb.AppendLine();
                sb.Append($"{Statistics.First().Result[i].Time};");

                foreach (VisitorsChannelReport item in Statistics)
                {
                    sb.Append($"{item.Result[i].UniqueCount};");
                    sb.Append($"{item.Result[i].TotalCount};");

                    if (isEstimate)
                    {
                        foreach (Gender gender in gendersTraits)
                        {
                            // Indexing by key expects every interval's dictionary to hold each
                            // trait gathered for the header.
                            sb.Append($"{item.Result[i].GendersDictionary[gender]};");
                        }

                        foreach (AgeRange age in agesTraits)
                        {
                            sb.Append($"{item.Result[i].AgesDictionary[age]};");
                        }

                        foreach (Emotion emotion in emotionsTraits)
                        {
                            sb.Append($"{item.Result[i].EmotionsDictionary[emotion]};");
                        }
                    }
                }

                if (isEstimateOverall)
                {
                    // Overall values are read from the separately supplied list at the same row
                    // index, not summed from the channels here.
                    sb.Append($"{OverallStatistics[i].UniqueCount};");
                    sb.Append($"{OverallStatistics[i].TotalCount};");

                    if (isEstimate)
                    {
                        foreach (Gender gender in gendersTraits)
                        {
                            sb.Append($"{OverallStatistics[i].GendersDictionary[gender]};");
                        }

                        foreach (AgeRange age in agesTraits)
                        {
                            sb.Append($"{OverallStatistics[i].AgesDictionary[age]};");
                        }

                        foreach (Emotion emotion in emotionsTraits)
                        {
                            sb.Append($"{OverallStatistics[i].EmotionsDictionary[emotion]};");
                        }
                    }
                }
            }

            // When the file is not reported as unlocked, the method returns without writing and
            // without telling the caller.
            var fileInfo = new FileInfo(filePath);
            if (!FileHelper.IsFileUnLocked(fileInfo))
            {
                return Task.CompletedTask;
            }

            // The write is synchronous, so the returned task is already complete.
            File.WriteAllText(filePath, sb.ToString(), Encoding.UTF8);

            return Task.CompletedTask;
        }
    }
}
