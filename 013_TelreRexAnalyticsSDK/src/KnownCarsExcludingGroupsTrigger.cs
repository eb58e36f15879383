using System.Collections.Generic;

namespace TelreRex.Analytics.SDK;

/// <summary>
/// Groups listed here are removed from the set of known cars whose entry into the event zone is
/// reported.
/// </summary>
public class KnownCarsExcludingGroupsTrigger : DirectionTrigger
{
	/// <summary>
	/// Список групп распознавания автомобилей, которые надо исключить из списка автомобилей, у которых надо распознавать вхождения в зону событийности из числа известных автомобилей.
	/// </summary>
	public IReadOnlyList<string> Groups { get; set; }
}
