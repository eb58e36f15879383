namespace TelreRex.Client.SDK
{
	/// <summary>
	/// Запрос на выдачу последних событий сделанных объектов
	/// </summary>
	public class EditRecognitionRequest
	{
		/// <summary>
		/// TraceID события которое нужно исправить
		/// </summary>
		public string EditTraceID { get; set; }

		/// <summary>
		/// ObjectClassProperties из окна с выбором исправлений
		/// </summary>
		public string NewClassPropertiesID { get; set; }
	}
}
