namespace TelreRex.Analytics.SDK
{
	/// <summary>
	/// Событие о успешности обновления
	/// </summary>
	public class EditDBEvent : ServiceEvent
	{
		/// <summary>
		/// Событие о успешности обновления
		/// </summary>
		public const string EventName = "EditDbRecordRequest";
		
		/// <summary>
		/// Default constructor
		/// </summary>
		public EditDBEvent()
		{
			// The event name "EditDbRecordRequest" is fixed in the constructor and has no public
			// setter.
			this.Event = EventName;
		}
	}
}
