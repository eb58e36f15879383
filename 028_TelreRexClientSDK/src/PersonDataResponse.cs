namespace TelreRex.Client.SDK
{
	/// <summary>
	/// Результат выполнения запроса на выдачу список лиц из БД
	/// </summary>
	public class PersonDataResponse
	{
		/// <summary>
		/// Данные о лица
		/// </summary>
		public PersonInfo Person { get; set; }
	}
}
