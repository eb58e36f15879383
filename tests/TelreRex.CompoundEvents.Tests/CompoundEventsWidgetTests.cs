using System.Runtime.Serialization;
using System.Xml;
using TelreRex.Client.SDK;
using Xunit;

namespace TelreRex.CompoundEvents.Tests;

/// <summary>
/// The compound-events widget lets into its feed only the gesture events of the conditions chosen in it.
/// </summary>
public class CompoundEventsWidgetTests
{
    [Fact]
    public void OnlyGestureEventsOfChosenConditionsAreAdded()
    {
        var widget = new CompoundEventsWidget();
        Assert.False(widget.CanAddEvent(GestureEvent("wave")));

        widget.SetConditions([new TrackedAnalyticsCondition("Wave", "", "wave", Marker.Empty, false)]);

        Assert.True(widget.CanAddEvent(GestureEvent("wave")));
        Assert.False(widget.CanAddEvent(GestureEvent("fall")));
        Assert.False(widget.CanAddEvent(new FaceDetectedEvent(Marker.Empty, Marker.Empty)));
    }

    [Fact]
    public void AWorkspaceSavedWithoutColumnsLoadsWithAnEmptyColumnList()
    {
        var serializer = new DataContractSerializer(typeof(CompoundEventsWidget));
        using var reader = XmlReader.Create(new StringReader("<CompoundEventsWidget><MaxEventCount>20</MaxEventCount></CompoundEventsWidget>"));

        var loaded = (CompoundEventsWidget)serializer.ReadObject(reader)!;

        Assert.Equal(20, loaded.MaxEventCount);
        Assert.Empty(loaded.Columns);
    }

    private static GestureConditionEvent GestureEvent(string conditionId) => new(Marker.Empty, Marker.Empty)
    {
        Condition = new AlarmConditionDescription(conditionId, conditionId, null),
    };
}
