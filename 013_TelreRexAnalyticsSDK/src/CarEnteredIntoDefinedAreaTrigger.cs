/*
 * Declares three direction triggers; only the country trigger adds a member, a country string.
 */
namespace TelreRex.Analytics.SDK
{
	public class NumberNotRecognizedTrigger : DirectionTrigger
	{
	}

	public class CarDetectedTrigger : DirectionTrigger
	{
	}

	/// <summary>
	/// Автомобиль из страны
	/// </summary>
	public class CarFromCountryTrigger : DirectionTrigger
	{
		public string Country { get; set; }
	}
}
