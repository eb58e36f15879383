using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace TelreRex.Analytics.SDK.Tests;

/// <summary>
/// The reports that the analytics plug-in (026) asks for, as it asks, over the events the server
/// stored.
/// </summary>
public class ReportTests : ServerTests
{
    private static readonly DateTime Day = new(2026, 3, 2); // a Monday

    private void Event(string type, int channel, DateTime time, JObject? more = null)
    {
        var ev = new JObject { ["event"] = type, ["id"] = Guid.NewGuid().ToString(), ["channel"] = channel, ["timestamp"] = time };
        ev.Merge(more);
        Server.AddEvent("events", ev);
    }

    [Fact]
    public async Task TheCounterReportCountsInAndOutEachHourOfTheChannel()
    {
        var service = await ConnectAsync();
        Event("CounterIn", 1, Day.AddHours(9.1));
        Event("CounterIn", 1, Day.AddHours(9.5));
        Event("CounterOut", 1, Day.AddHours(17.2));
        Event("CounterIn", 2, Day.AddHours(9.3));

        var report = await service.Events.GetCounterReportAsync(Day, "1", Timeout);

        Assert.Equal(24, report.Results.Count);
        Assert.Equal((2, 0), (report.Results[9].IntervalInCount, report.Results[9].IntervalOutCount));
        Assert.Equal((0, 1), (report.Results[17].IntervalInCount, report.Results[17].IntervalOutCount));
        Assert.Equal(3, report.Results.Sum(r => r.IntervalInCount + r.IntervalOutCount));
    }

    [Fact]
    public async Task TheDeviceActivityReportKeepsTheZonesActivePeriodsWithinTheHoursAsked()
    {
        var service = await ConnectAsync();
        Event("ZoneActive", 1, Day.AddHours(8), new JObject { ["zone"] = 0 });
        Event("ZoneInactive", 1, Day.AddHours(12), new JObject { ["zone"] = 0 });

        var report = await service.Events.GetDeviceActivityReportAsync(new DeviceActivityReportRequest("1", Day, Day.AddDays(2),
            TimeSpan.FromHours(10), TimeSpan.FromHours(18), DaysOfWeek.Monday), Timeout);

        var interval = Assert.Single(report.Intervals);
        Assert.Equal((Day.AddHours(10), Day.AddHours(12), 0), (interval.StartDateTime, interval.EndDateTime, interval.ZoneId));
        Assert.Equal((2.0, 6.0), (report.ZonesActivities.Single().Active, report.ZonesActivities.Single().NonActive));
    }

    [Fact]
    public async Task TheHeatMapCountsWhereTheEventsWereInEachPeriod()
    {
        var service = await ConnectAsync();
        Event("HumanDetected", 1, Day.AddHours(1), new JObject { ["region"] = new JObject { ["Location"] = "0.5, 0", ["Size"] = "0.5, 0.5" } });

        var report = await service.Events.GetHeatMapReportAsync(new HeatMapReportRequest
        {
            ChannelID = "1", StartDate = Day, EndDate = Day.AddDays(1), Period = TimeSpan.FromHours(12),
            StartTimeOfDay = TimeSpan.Zero, EndTimeOfDay = TimeSpan.FromDays(1), DaysOfWeek = DaysOfWeek.All
        }, Timeout);

        var matrix = report.Results[0].IntensityMatrix;
        Assert.Equal(1f, matrix.Data[(int)(0.25 * matrix.Height) * matrix.Width + (int)(0.75 * matrix.Width)]);
        Assert.Equal(1f, matrix.Data.Sum());
        Assert.True(report.Results[1].IsNoData);
    }

    [Fact]
    public async Task TheVisitorsReportCountsUniquePersonsOnTheCamerasAskedLeavingOutExcludedGroups()
    {
        var service = await ConnectAsync();
        var staff = new PersonGroup { ID = "s", Name = "Staff" };
        var worker = await service.FaceRecognition.AddPersonAsync(new PersonData { LastName = "Worker", Groups = [staff] }, Timeout);
        var guest = await service.FaceRecognition.AddPersonAsync(new PersonData { LastName = "Guest" }, Timeout);
        foreach (var (person, hour, marker) in new[] { (guest, 1, "cam1"), (guest, 2, "cam1"), (worker, 3, "cam1"), (guest, 4, "cam2") })
            Server.AddEvent("faces", new JObject
            {
                ["id"] = Guid.NewGuid().ToString(), ["marker"] = marker, ["start"] = Day.AddHours(hour), ["end"] = Day.AddHours(hour).AddSeconds(5),
                ["recognition"] = new JObject { ["id"] = person.PersonID }
            });

        var report = await service.FaceRecognition.BuildUniquePersonReportAsync(new UniquePersonReportRequest
        {
            Cameras = ["cam1"], StartTime = Day, EndTime = Day.AddDays(1), Interval = TimeSpan.FromDays(1), Detailed = true,
            Groups = new IncludeExcludeRule<string> { Exclude = ["s"] }
        }, Timeout);

        var day = Assert.Single(report.Intervals);
        Assert.Equal((2, 1, 1, 1), (day.Persons, day.UniquePersons, day.SkippedPersons, day.UniqueSkippedPersons));
        Assert.Equal(3, report.Detailed.Appearances.Count);
    }
}
