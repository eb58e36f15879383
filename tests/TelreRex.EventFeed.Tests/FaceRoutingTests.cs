using TelreRex.Client.SDK;
using Xunit;

namespace TelreRex.EventFeed.Tests;

/// <summary>
/// Live faces: a recognised face goes to the faces widget's feed and not to the analytics event feed,
/// which keeps the faces that were not recognised.
/// </summary>
public class FaceRoutingTests
{
    [Fact]
    public void RecognisedFacesGoToTheFacesFeedOnly()
    {
        var recognised = new FaceDetectedEvent(Marker.Empty, Marker.Empty) { Recognition = new FaceRecognitionData("p1", 90, true) };
        var unknown = new FaceDetectedEvent(Marker.Empty, Marker.Empty);

        Assert.True(new FaceRecognitionWidget().CanAddEvent(recognised));
        Assert.False(new EventFeedWidget().CanAddEvent(recognised));
        Assert.True(new EventFeedWidget().CanAddEvent(unknown));
        Assert.False(new FaceRecognitionWidget().CanAddEvent(new GestureConditionEvent(Marker.Empty, Marker.Empty)));
    }
}
