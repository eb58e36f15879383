/*
 * Matches identified face events whose person belongs to one chosen group list.
 */
using System.Linq;
using System.Runtime.Serialization;
using TelreRex.Client.Localization;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.VideoPanel.VideoPanelEvents;

[DataContract(Namespace = "")]
internal class VideoPanelFaceRecognizedEventType : VideoPanelAnalyticsEventType<FaceIdentifiedEvent>
{
	private GroupList _groupList;

	public override string Name => Global.Language.EventImageTooltip_FaceIdentified;

	[DataMember(Name = "GroupList")]
	public GroupList GroupList
	{
		get
		{
			return _groupList;
		}
		set
		{
			SetProperty(ref _groupList, value, "GroupList");
		}
	}

	/// <summary>
	/// A null GroupList, or a GroupList with a null ID, matches every FaceIdentifiedEvent.
	/// Otherwise the event's Groups must contain that ID exactly. For example, ID "staff" matches
	/// groups {"staff", "guests"} but not {"Staff"}.
	/// </summary>
	public override bool Matches(MarkerEvent markerEvent)
	{
		FaceIdentifiedEvent faceIdentifiedEvent = markerEvent as FaceIdentifiedEvent;
		if (faceIdentifiedEvent == null)
		{
			return false;
		}
		if (GroupList?.ID == null)
		{
			return true;
		}
		return faceIdentifiedEvent.Groups.Contains(GroupList.ID);
	}
}
