namespace TelreRex.Analytics.SDK
{
	/// <summary>
	/// Either bound may be null, meaning no limit on that side.
	/// </summary>
	public class DataLimits
	{
		/// <summary>
		/// Минимальное значение 
		/// </summary>
		public float? Min { get; set; }

		/// <summary>
		/// Максимальное значение
		/// </summary>
		public float? Max { get; set; }
	}
}
