using System.Collections.Generic;

namespace TelreRex.Analytics.SDK;

/// <summary>
/// Cars belonging to any listed group are excluded; all other cars still fire on zone entry.
/// </summary>
public class AnyCarsExcludingGroupsTrigger : DirectionTrigger
{
	/// <summary>
	/// Список групп распознавания автомобилей, которые надо исключить из списка автомобилей, у которых надо распознавать вхождения в зону событийности.
	/// </summary>
	public IReadOnlyList<string> Groups { get; set; }
}
