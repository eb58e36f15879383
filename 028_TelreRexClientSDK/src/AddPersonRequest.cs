using System;
using System.Collections.Generic;


namespace TelreRex.Client.SDK
{
	/// <summary>
	/// Запрос на добавление персоны
	/// </summary>
	public class AddPersonRequest
	{
		/// <summary>
		/// В бд фио записывается одной строкой, в демку вносятся отдельно и потом конкатенируюcя и выделяются пробелом
		/// В таблице лиц показывается по строкой
		/// </summary>
		public string Name { get; set; }
		/// <summary>
		/// Surname and Patronymic are kept apart here, while the stored full name is a single
		/// space-separated string, as the Name comment says.
		/// </summary>
		public string Surname { get; set; }
		public string Patronymic { get; set; }

		/// <summary>
		/// Полки/группы
		/// </summary>
		public IReadOnlyList<GroupList> GroupList { get; set; }

		/// <summary>
		/// Примечания
		/// </summary>
		public string Information { get; set; }

		/// <summary>
		/// Пол
		/// </summary>
		public Gender Gender { get; set; }

		/// <summary>
		/// дата рождения
		/// </summary>
		public DateTime Birthday { get; set; }

		/// <summary>
		/// Фотография
		/// </summary>
		public byte[] PhotoData { get; set; }
	}
}
