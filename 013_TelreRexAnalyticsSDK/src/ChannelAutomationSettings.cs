/*
 * Holds a channel's list of automation settings.
 */
using System.Collections.Generic;

namespace TelreRex.Analytics.SDK;

/// <summary>
/// Настройки событийности канала видеопотока.
/// </summary>
public class ChannelAutomationSettings
{
	public IReadOnlyList<AutomationSettings> AutomationSettings { get; set; }

	public ChannelAutomationSettings()
	{
		// Starting empty lets a new instance be enumerated without a null check.
		AutomationSettings = new List<AutomationSettings>();
	}
}
