/*
 * Matches text integration events, optionally only those whose text contains a configured
 * fragment.
 */
using System;
using System.Runtime.Serialization;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.VideoPanel.VideoPanelEvents;

[DataContract(Namespace = "")]
internal class VideoPanelTextIntegrationEventType : VideoPanelAnalyticsEventType<TextIntegrationEvent>
{
	private string _text;

	[DataMember(Name = "Text")]
	public string Text
	{
		get
		{
			return _text;
		}
		set
		{
			SetProperty(ref _text, value, "Text");
		}
	}

	/// <summary>
	/// An empty Text matches every TextIntegrationEvent, and an event with null text fails any set
	/// filter. Otherwise the search ignores case. For example, "gate" matches "North GATE opened".
	/// </summary>
	public override bool Matches(MarkerEvent markerEvent)
	{
		if (!(markerEvent is TextIntegrationEvent textIntegrationEvent))
		{
			return false;
		}
		if (string.IsNullOrEmpty(Text))
		{
			return true;
		}
		if (textIntegrationEvent.Text == null)
		{
			return false;
		}
		return textIntegrationEvent.Text.IndexOf(Text, StringComparison.InvariantCultureIgnoreCase) >= 0;
	}
}
