/*
 * Matches identified face events whose person belongs to none of a list of excluded face group
 * lists. A null or empty exclusion list lets every FaceIdentifiedEvent through. Any other kind of
 * event never matches.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using TelreRex.Client.Localization;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.VideoPanel.VideoPanelEvents;

[DataContract(Namespace = "")]
internal class VideoPanelFaceExcludeGroupsEventType : VideoPanelAnalyticsEventType<FaceIdentifiedEvent>
{
	private ObservableCollection<GroupList> _groups;

	public override string Name => Global.Language.EventImageTooltip_FaceExcludeGroups;

	[DataMember(Name = "Groups")]
	public ObservableCollection<GroupList> Groups
	{
		get
		{
			return _groups;
		}
		set
		{
			SetProperty(ref _groups, value, "Groups");
		}
	}

	/// <summary>
	/// A face that belongs to no group fails once exclusions are set. For example, with excluded
	/// IDs {A, B}, groups {C} match, {A} does not, and {} does not. The check stops at the first
	/// shared ID.
	/// </summary>
	public override bool Matches(MarkerEvent markerEvent)
	{
		FaceIdentifiedEvent faceIdentifiedEvent = markerEvent as FaceIdentifiedEvent;
		if (faceIdentifiedEvent == null)
		{
			return false;
		}
		if (Groups == null)
		{
			return true;
		}
		if (Groups.Count == 0)
		{
			return true;
		}
		IReadOnlyList<string> groups = faceIdentifiedEvent.Groups;
		if (groups.Count == 0)
		{
			return false;
		}
		return !Groups.Select((GroupList x) => x.ID).Intersect(groups).Any();
	}
}
