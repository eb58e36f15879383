/*
 * Matches recognized car number events whose groups share no ID with an exclusion list of car
 * groups. A null or empty exclusion list lets every CarNumberRecognizedEvent through. Any other
 * kind of event never matches.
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
internal class VideoPanelCarExcludeGroupsEventType : VideoPanelAnalyticsEventType<CarNumberRecognizedEvent>
{
	private ObservableCollection<CarGroup> _groups;

	public override string Name => Global.Language.EventImageTooltip_CarNumberExcludeGroups;

	[DataMember(Name = "Groups")]
	public ObservableCollection<CarGroup> Groups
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
	/// An event that belongs to no group fails once an exclusion list is set. For example, with
	/// excluded IDs {A, B}, groups {C} match, groups {B, C} do not, and groups {} do not.
	/// </summary>
	public override bool Matches(MarkerEvent markerEvent)
	{
		CarNumberRecognizedEvent carNumberRecognizedEvent = markerEvent as CarNumberRecognizedEvent;
		if (carNumberRecognizedEvent == null)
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
		IReadOnlyList<string> groups = carNumberRecognizedEvent.Groups;
		if (groups.Count == 0)
		{
			return false;
		}
		return !Groups.Select((CarGroup x) => x.ID).Intersect(groups).Any();
	}
}
