/*
 * Matches code recognition events, optionally only those whose recognized text equals a configured
 * string.
 */
using System;
using System.Runtime.Serialization;
using TelreRex.Client.Localization;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.VideoPanel.VideoPanelEvents;

[DataContract(Namespace = "")]
internal class VideoPanelCodeRecognizedEventType : VideoPanelAnalyticsEventType<CodeRecognizedEvent>
{
	private string _text;

	public override string Name => Global.Language.EventImageTooltip_CodeRecognized;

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
	/// An empty or null Text matches every CodeRecognizedEvent. An event with empty text fails any
	/// set filter. Otherwise the whole string must match, ignoring case under the invariant
	/// culture. For example, filter "ab12" matches "AB12" but not "AB123".
	/// </summary>
	public override bool Matches(MarkerEvent markerEvent)
	{
		if (!(markerEvent is CodeRecognizedEvent codeRecognizedEvent))
		{
			return false;
		}
		if (string.IsNullOrEmpty(Text))
		{
			return true;
		}
		if (string.IsNullOrEmpty(codeRecognizedEvent.Text))
		{
			return false;
		}
		return codeRecognizedEvent.Text.Equals(Text, StringComparison.InvariantCultureIgnoreCase);
	}
}
