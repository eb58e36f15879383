using System.Collections.Generic;


namespace TelreRex.Client.SDK
{
	/// <summary>
	/// Фильтр по людям
	/// </summary>
	public class PersonFilter
	{
		/// <summary>
		/// Все ли известные люди
		/// </summary>
		public bool? AllKnownPersons { get; set; }

		/// <summary>
		/// Идентификаторы личностей
		/// </summary>
		public IReadOnlyList<string> Persons { get; set; }
	}
}
