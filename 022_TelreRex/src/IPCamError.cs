namespace TelreRex {
	/// <summary>
	/// Values 8 to 12 come from the parser of HTTP responses carrying MJPEG images.
	/// </summary>
	public enum IPCamError {
		Unknown = 0,
		Timeout = 1,
		BufferOverflow = 2,
		HtmlResponse = 3,
		RtspResponse = 4,
		Ptz = 5,

		SocketCreation = 6,
		ConnectionFailed = 7,

		// Парсер HTTP ответа с MJPEG картинками
		HdrOverflow = 8, // при парсинге заголовка вышли за его границу 
		FindBoundary_OutOfRange = 9, // ошибка парсинга boundary - посылка разбирается за границами пакета
		FindBoundary_NotFound = 10, // ошибка парсинга boundary – такой секции нет в HTTP-заголовке
		ReadContentLenght_OutOfRange = 11, // ошибка парсинга content-length - посылка разбирается за границами пакета
		MediaTypeUnknown = 12, // поток не является JPEG, ни, как выяснилось, MPEG
		/// <summary>
		/// Raised when changing a camera's IP address fails.
		/// </summary>
		IpAddressChangeError = 13
	}
}
