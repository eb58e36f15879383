using System.Collections.Generic;


namespace TelreRex.Client.SDK
{
	/// <summary>
	/// Результат выполнения запроса на выдачу список лиц из БД
	/// </summary>
	public class PersonsDataResponse
	{
		/// <summary>
		/// Данные о лица
		/// </summary>
		public IReadOnlyList<PersonInfo> Persons { get; set; }
	}
}
