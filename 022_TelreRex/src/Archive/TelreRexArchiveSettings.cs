using JetBrains.Annotations;

namespace TelreRex.Archive {
	/// <summary>
	/// Holds the confirmation options for archive playback commands.
	/// </summary>
	[PublicAPI]
	public class TelreRexArchiveSettings
	{
        /// <summary>
		/// Автоподтверждение второй команды во избежание плавания кнопки. Если выключено, то пользователю нужно нажимать кнопку дважды,
		/// иначе стрим скорости будет остановлен.
        /// </summary>
		public TelreRexArchiveConfirmationMode ConfirmationMode { get; set; }

		/// <summary>
		/// Выставить флаг IsStopped сразу после достижения самого начала/конца (по умолчанию) или после потери ключевых кадров, если реально достуенн не самый конец
		/// </summary>
		public bool SetIsStoppedFlagOnlyIfEndIsReached { get; set; }
	}
}
