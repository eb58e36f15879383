namespace TelreRex.Client.SDK
{
	/// <summary>
	/// Базовый класс для оповещения e появлениях 
	/// </summary>
	public abstract class NumberAppearance : AnalyticsAppearance
	{
		/// <summary>
		/// Номер авто ГРЗ или ВИН
		/// </summary>
		public string Number { get; set; }

		/// <summary>
		/// Направление
		/// </summary>
		public MoveDirection Direction { get; set; }
	}
}
