/*
 * Matches recognized car number events that belong to one chosen car group.
 */
using System.Linq;
using System.Runtime.Serialization;
using TelreRex.Client.Localization;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.VideoPanel.VideoPanelEvents;

[DataContract(Namespace = "")]
internal class VideoPanelCarGroupEventType : VideoPanelAnalyticsEventType<CarNumberRecognizedEvent>
{
	private CarGroup _group;

	public override string Name => Global.Language.EventImageTooltip_CarNumberGroup;

	[DataMember(Name = "Group")]
	public CarGroup Group
	{
		get
		{
			return _group;
		}
		set
		{
			SetProperty(ref _group, value, "Group");
		}
	}

	/// <summary>
	/// A null Group, or a Group with a null ID, matches every CarNumberRecognizedEvent. Otherwise
	/// the event's Groups must contain that ID under ordinal string equality. For example, ID "7"
	/// matches groups {"3", "7"} but not {"70"}.
	/// </summary>
	public override bool Matches(MarkerEvent markerEvent)
	{
		CarNumberRecognizedEvent carNumberRecognizedEvent = markerEvent as CarNumberRecognizedEvent;
		if (carNumberRecognizedEvent == null)
		{
			return false;
		}
		if (Group?.ID == null)
		{
			return true;
		}
		return carNumberRecognizedEvent.Groups.Any((string x) => x == Group.ID);
	}
}
