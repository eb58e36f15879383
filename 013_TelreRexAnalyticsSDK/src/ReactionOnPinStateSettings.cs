namespace TelreRex.Analytics.SDK
{
	/// <summary>
	/// Links a reaction to a pin on a channel. IsEnabled defaults to false, so a new instance
	/// reacts to nothing.
	/// </summary>
	public class ReactionOnPinStateSettings
	{
		/// <summary>
		/// Если false то реакция отключена по умолчанию.
		/// </summary>
		public bool IsEnabled { get; set; }

		/// <summary>
		/// Текущая реакция по пин коду
		/// </summary>
		public Reaction CurrentReaction { get; set; }

		/// <summary>
		/// Идентификатор канала к которому привязан PIN
		/// </summary>
		public int ChannelId { get; set; }

		/// <summary>
		/// Идентификатор пина на канале
		/// </summary>
		public int PinId { get; set; }

		/// <summary>
		/// Тип канала: вход или выход
		/// </summary>
		public ChannelPinType PinType { get; set; }

		/// <summary>
		/// Zero is NotSendEventsDuringOff, so an unset reaction means that value.
		/// </summary>
		public enum Reaction
		{
			/// <summary>
			/// Не будут приходить события при отсутствии сигнала на входящем пин коде
			/// </summary>
			NotSendEventsDuringOff,

			/// <summary>
			/// Не будут приходить события при наличии сигнала на входящем пин коде
			/// </summary>
			NotSendEventsDuringOn
		}

		public enum ChannelPinType
		{
			/// <summary>
			/// In is zero and is the default pin type.
			/// </summary>
			In,
			Out
		}
	}
}
