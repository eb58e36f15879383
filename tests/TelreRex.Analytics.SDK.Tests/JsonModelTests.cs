using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TelreRex.Analytics.SDK.Http;
using TelreRex.Analytics.SDK.JsonConverters;
using Xunit;

namespace TelreRex.Analytics.SDK.Tests;

public class JsonModelTests
{
    private readonly JsonSerializerSettings _settings = SdkJsonSettings.Create();

    [Fact]
    public void DetectorSettingsTravelUnderTheirTypeTagAndUnknownOnesKeepTheirValues()
    {
        var analytics = new AnalyticsSettings
        {
            Detectors = new DetectorSettings[]
            {
                new RcShiftDetectorSettings { Anchors = new[] { new AnchorRectangle(4, 0.1f, 0.2f, 0.3f, 0.4f) } },
                new LoudSoundDetectorSettings { Sensitivity = 0.9f }
            }
        };
        var json = JObject.Parse(JsonConvert.SerializeObject(analytics, _settings));
        ((JArray)json["Detectors"]!).Add(JObject.Parse("""{"DetectorType":"ThermalCamera","Engine":"Vendor","Sensitivity":0.7,"threshold":42}"""));

        var read = JsonConvert.DeserializeObject<AnalyticsSettings>(json.ToString(), _settings)!;
        var rewritten = JObject.Parse(JsonConvert.SerializeObject(read.Detectors[2], _settings));

        Assert.Equal(new[] { "RcShiftDetector", "LoudSound" }, json["Detectors"]!.Take(2).Select(d => d["DetectorType"]!.Value<string>()));
        Assert.Equal(new AnchorRectangle(4, 0.1f, 0.2f, 0.3f, 0.4f), Assert.IsType<RcShiftDetectorSettings>(read.Detectors[0]).Anchors.Single());
        Assert.Equal(AnalyticsDetectorType.LoudSound, DetectorTypes.GetDetectorType(read.Detectors[1]));
        var unknown = Assert.IsType<UnknownDetectorSettings>(read.Detectors[2]);
        Assert.Equal(("ThermalCamera", 42L), (unknown.RealDetectorType, (long)unknown.Values["threshold"]));
        Assert.Equal(("ThermalCamera", 42), (rewritten["DetectorType"]!.Value<string>(), rewritten["threshold"]!.Value<int>()));
    }

    [Fact]
    public void EventsAreReadAsTheClassOfTheirEventNameAndUnknownOnesAsNothing()
    {
        var json = """{"events":[{"event":"LineCrossedIn","id":"1","line":2},{"event":"Teleported","id":"2"},{"event":"FireDetected","id":"3"}]}""";

        var events = JsonConvert.DeserializeObject<GetEventsResponse>(json, _settings)!.Events;

        Assert.Equal(2, Assert.IsType<LineCrossedInEvent>(events[0]).LineID);
        Assert.Null(events[1]);
        Assert.IsType<FireDetectedEvent>(events[2]);
    }

    [Fact]
    public void MasksAndHeatmapsTravelDeflatedInBase64()
    {
        var mask = new byte[,] { { 0, 1, 1 }, { 1, 0, 255 } };
        var converter = new SquareByteArrayConverter();
        var json = JsonConvert.SerializeObject(mask, converter);
        var matrix = new IntensityMatrix { Width = 2, Height = 2, Data = new[] { 0.5f, 1f, 0f, 0.25f } };

        var processMask = JsonConvert.DeserializeObject<ProcessMask>(json)!;
        var heatmap = JsonConvert.DeserializeObject<IntensityMatrix>(JsonConvert.SerializeObject(matrix))!;
        var torn = JObject.Parse(json);
        torn["Width"] = 4;

        Assert.Equal(mask, JsonConvert.DeserializeObject<byte[,]>(json, converter));
        Assert.Equal(mask, processMask.GetMask());
        Assert.Equal(matrix.Data, heatmap.Data);
        Assert.Throws<JsonSerializationException>(() => JsonConvert.DeserializeObject<byte[,]>(torn.ToString(), converter));
    }

    [Fact]
    public void DetectedObjectsKeepTheirClassConfidence()
    {
        var json = """{"Objects":[{"object":"AnalyticsObject","class_type":"Human","class_confidence":87}]}""";

        var read = JsonConvert.DeserializeObject<FrameResponseObject>(json, _settings)!;

        Assert.Equal(87, Assert.IsType<AnalyticsObject>(Assert.Single(read.Objects)).ClassConfidence);
    }
}
