using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Reports;
using TelreRex.EventFeed.Tests;
using TelreRex.Reports.Visitors;
using Xunit;

namespace TelreRex.Reports.Tests;

public class StatisticProcessorTests
{
    private static readonly Marker Server = Marker.ForServer("domination", "127.0.0.1");
    private static readonly Marker Camera = Marker.ForCamera(Server, 0);
    private static readonly DateTime Start = new(2024, 3, 1, 10, 0, 0);

    /// <summary>
    /// A camera that answers only its markers and name.
    /// </summary>
    private static readonly IServerChannel Channel = Fake<IServerChannel>.Of(new Dictionary<string, Func<object?[], object?>>
    {
        ["get_Marker"] = _ => Camera, ["get_UniqueMarker"] = _ => Camera, ["get_Name"] = _ => "Вход",
    });

    [Fact]
    public void CountsEachHourOfTheReportAndItsGendersOverUniqueVisitors()
    {
        var response = new UniquePersonReportResponse
        {
            StartTime = Start,
            EndTime = Start.AddHours(2),
            Interval = TimeSpan.FromHours(1),
            Appearances =
            [
                Appearance(Start.AddMinutes(5), unique: true, Gender.Male),
                Appearance(Start.AddMinutes(20), unique: false, Gender.Male),
                Appearance(Start.AddMinutes(40), unique: true, Gender.Female, excluded: true),
                Appearance(Start.AddMinutes(70), unique: true, Gender.Female),
            ],
        };

        var report = Assert.Single(new StatisticProcessor(new ReportsWidgetTests.Channels([Channel]), response).Process(genders: [Gender.Male, Gender.Female]));

        Assert.True(report.IsEstimate);
        Assert.Equal([Start, Start.AddHours(1)], report.Result.Select(x => x.Time));
        // The excluded visitor is left out of the counts, not of the estimates.
        Assert.Equal([2, 1], report.Result.Select(x => x.TotalCount));
        Assert.Equal([1, 1], report.Result.Select(x => x.UniqueCount));
        Assert.Equal(1, report.Result[0].GendersDictionary[Gender.Male]);
        Assert.Equal(1, report.Result[0].GendersDictionary[Gender.Female]);
        Assert.Equal(1, report.Result[1].GendersDictionary[Gender.Female]);
    }

    private static ObjectAppearance Appearance(DateTime time, bool unique, Gender gender, bool excluded = false) => new()
    {
        StartTime = time,
        SourceMarker = Camera,
        Unique = new UniqueReportProperties { IsUnique = unique, IsInExclusionList = excluded },
        Estimation = new FaceEstimationData { Age = 30, Gender = gender, Emotion = Emotion.Neutral },
    };
}
