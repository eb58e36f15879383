namespace TelreRex.Settings
{
	using System.Collections.Generic;

	using JetBrains.Annotations;

	/// <summary>
	/// Catalogue of setting keys on the server, as dotted paths. A segment written "[{0}]" or
	/// "[{1}]" is a format slot for an index or name, filled through GetString. A "*" segment
	/// matches any one level of the path.
	/// </summary>
	internal static class ServerDictionary
	{
		public const string Time = "time";
		public const string RKey = "rkey";
		public const string RVal = "rval";

		/// <summary>
		/// The annotation lets analyzers check that the placeholders in a key template match the
		/// arguments given. For example, GetString(Video.Input.Caption, 3) gives
		/// "video.input.[3].caption".
		/// </summary>
		[StringFormatMethod("value")]
		public static string GetString([NotNull] string value, [ItemNotNull] params object[] args)
		{
			// string.Format throws FormatException when a template names a slot with no argument.
			// A key with two slots therefore needs two arguments, as in
			// GetString(Video.Input.QualityMaskFull, 1, "lp") giving
			// "video.input.[1].quality.[lp]".
			return string.Format(value, args);
		}

		/// <summary>
		/// Builds an assignment "key=value" from the value's ToString. A bool true becomes "True",
		/// and a null value leaves nothing after "=".
		/// </summary>
		public static string GetCommand([NotNull] string command, [NotNull] object value)
		{
			return command + "=" + value;
		}

		/// <summary>
		/// Same "key=value" form as the other overload, taken from a pair that already holds the
		/// value as a string.
		/// </summary>
		public static string GetCommand(KeyValuePair<string, string> pair)
		{
			return pair.Key + "=" + pair.Value;
		}

		/// <summary>
		/// Keys under the "server" root. Masks name a branch, and the "All…Property" forms with "*"
		/// cover every key one or more levels beneath it.
		/// </summary>
		public static class Server
		{
			public const string Mask = "server";
			public const string AllServerProperty = "server.*";
			public const string HddHotSwap = "server.HddHotSwap";
			public const string Caption = "server.caption";
			public const string Title1251 = "server.title1251";
			public const string CaptionText = "server.caption.text";
			public const string Version = "server.video.version";
			public const string Sticker = "server.sticker";
			public const string NoNet = "server.NoNet";
			public const string Mdr = "server.mdr";
			public const string DHinvC = "server.DHinvC";
			public const string D7 = "server.d7";
			public const string IsDh = "server.isDH";
			public const string ComVisible = "server.comVisible";
			public const string Scserv = "server.scserv";
			public const string AlarmSound = "server.alarmsound";
			public const string OnvifCamLogin = "server.onvifcamlogin";
			public const string OnvifCamPassword = "server.onvifcampassword";
			public const string IsArchiveEncryptionEnabled = "server.archiveEncryption";
			public const string ArchiveEncryptionPassword = "server.password";
			public const string LongTermHDNum = "server.longTermHDNum";
			/// <summary>
			/// Takes one argument in the bracketed slot, such as a drive number, and yields e.g.
			/// "server.longTermCamMask.[2]".
			/// </summary>
			public const string LongTermCamMask = "server.longTermCamMask.[{0}]";
			public const string RedirectServerEndpoint = "server.brmoendpoint";

			public const string Speed = "server.speed";
			public const string SaveTime = "server.savetime";
			public const string RtcPrevDay = "server.rtcprevday";
			public const string RtcDays = "server.rtcdays";
			public const string RtcPrevStamp = "server.rtcprevstamp";
			public const string SysPrevStamp = "server.sysprevstamp";
			public const string Gateway = "server.gateway";
			public const string Gateway2 = "server.gateway2";
			public const string Gateway3 = "server.gateway3";
			/// <summary>
			/// The fourth gateway, mask, DHCP and IP keys end in "1", not "4". The number in a
			/// constant's name and the key's suffix do not match, so keep each string as written
			/// when adding or renaming adapters.
			/// </summary>
			public const string Gateway4 = "server.gateway1";
			public const string Eth0 = "server.eth0";
			public const string Eth1 = "server.eth1";
			public const string Eth2 = "server.eth2";
			public const string Eth3 = "server.eth3";
			public const string DHCP = "server.dhcp";
			public const string DHCP2 = "server.dhcp2";
			public const string DHCP3 = "server.dhcp3";
			/// <summary>
			/// Same suffix "1" for the fourth adapter as the gateway key above.
			/// </summary>
			public const string DHCP4 = "server.dhcp1";
			public const string NetworkMask = "server.mask";
			public const string NetworkMask2 = "server.mask2";
			public const string NetworkMask3 = "server.mask3";
			/// <summary>
			/// Same suffix "1" for the fourth adapter as the gateway key above.
			/// </summary>
			public const string NetworkMask4 = "server.mask1";
			public const string Ip = "server.ip";
			public const string Ip2 = "server.ip2";
			public const string Ip3 = "server.ip3";
			/// <summary>
			/// Same suffix "1" for the fourth adapter as the gateway key above.
			/// </summary>
			public const string Ip4 = "server.ip1";
			public const string Port = "server.port";
			public const string Port2 = "server.port2";
			public const string Bcast = "server.bcast";
			public const string Eth0speed = "server.eth0speed";
			public const string Eth0spid = "server.eth0spid";
			public const string Eth1speed = "server.eth1speed";
			public const string Eth1spid = "server.eth1spid";
			public const string Eth0inspeed = "server.eth0inspeed";
			public const string Eth1inspeed = "server.eth1inspeed";
			public const string Eth0outspeed = "server.eth0outspeed";
			public const string Eth1outspeed = "server.eth1outspeed";
			public const string ProxyIp = "server.proxy_ip";
			public const string ProxyPort = "server.proxy_port";
			public const string ProxyPassword = "server.proxy_password";
			public const string ProxyUsername = "server.proxy_username";
			public const string UplinkSpeed = "server.uplinkspeed";
			public const string Currenttz = "server.currenttz";
			public const string TimeOffset = "server.timeoffset";
			public const string TimeOffset2 = "server.timeoffset2";
			public const string Id = "server.id";
			public const string Inn = "server.inn";
			public const string HPro = "server.hpro";
			public const string CheckVer = "server.checkver";
			public const string HttpDigestPort = "server.httpdigestport";
			public const string HttpIviPort = "server.httpiviport";
			public const string IviUserName = "server.iviusername";
			public const string HttpIviPort1 = "server.httpiviport1";
			public const string HttpIviPortAuth = "server.httpiviportauth";
			public const string HttpIviPortAuth1 = "server.httpiviportauth1";
			public const string RtspPort = "server.rtspport";
			public const string DisableWebInterface = "server.disableWebInterface";

			/// <summary>
			/// Only NtpMask here is const. The other fields are static and writable, so they cannot
			/// appear in attributes or switch case labels, and any code may reassign them at run
			/// time.
			/// </summary>
			public static class Ntp
			{
				public const string NtpMask = "server.ntp";
				public static string AllNtpProperty = "server.ntp.*";
				public static string NtpServerIp = "server.ntp.ntpserverip";
				public static string NtpTzOffset = "server.ntp.ntptzoffset";
			}

			/// <summary>
			/// Address, Port and the wildcard here are the same strings as UplinkIp, UplinkPort and
			/// AllUplinkProperties in Uplink. Both classes address one branch, so a change to one
			/// set must be mirrored in the other.
			/// </summary>
			public static class AuthServer
			{
				public const string AuthServerMask = "server.uplink";
				public const string Address = "server.uplink.ip";
				public const string Port = "server.uplink.port";
				/// <summary>
				/// A static field rather than a const, so it can be reassigned at run time, unlike
				/// its siblings.
				/// </summary>
				public static string AllAuthServerProperty = "server.uplink.*";
			}

			public static class Access
			{
				public const string AccessMask = "server.access";
				public const string AllAccessProperty = "server.access.*";
				public const string Read = "server.access.read";
				public const string Write = "server.access.write";
				public const string Play = "server.access.play";
				public const string Ptz = "server.access.ptz";
			}

			public static class Nat
			{
				public const string NatMask = "server.nat";
				public const string AllNatProperty = "server.nat.*";
				public const string Enabled = "server.nat.enable";
				public const string Address = "server.nat.address";
				public const string RtspPort = "server.nat.rtsp_port";
				public const string HttpPort = "server.nat.http_port";
				public const string ExcludeSubnets = "server.nat.excludeSubnets";
			}

			public static class ServerPtz
			{
				public const string ServerPtzMask = "server.ptz";
				public const string AllPtzProperty = "server.ptz.*";
				public const string BaudRate = "server.ptz.baudrate";

				public static class Control
				{
					public const string ControlMask = "server.ptz.control";
					public const string CamHost = "server.ptz.control.camhost";
					public const string Points = "server.ptz.control.points";
				}
			}

			public static class Service
			{
				public const string ServiceMask = "server.service";
				public const string AllServiceProperty = "server.service.*";
				public const string Boot = "server.service.boot";
			}

			public static class Snmp
			{
				public const string SnmpMask = "server.snmp";
				public const string AllSnmpProperty = "server.snmp.*";
				public const string Enabled = "server.snmp.enabled";
				public const string TrapIp = "server.snmp.trapip";
				public const string TrapPort = "server.snmp.trapport";
				public const string Exist = "server.snmp.exists";
			}

			public static class TimeZone
			{
				public const string TimeZoneMask = "server.timezone";
				/// <summary>
				/// One slot for the time zone index. AllTimeZoneProperty uses two "*" levels to
				/// reach ".start" and ".state" under every index.
				/// </summary>
				public const string TimeZoneMaskFull = "server.timezone.[{0}]";
				public const string AllTimeZoneProperty = "server.timezone.*.*";
				public const string Start = "server.timezone.[{0}].start";
				public const string State = "server.timezone.[{0}].state";
			}

			public static class Uplink
			{
				/// <summary>
				/// Same branch as AuthServer.AuthServerMask.
				/// </summary>
				public const string UplinkMask = "server.uplink";

				/// <summary>
				///     Все параметры подсети связи со старшим сервером.
				/// </summary>
				public const string AllUplinkProperties = "server.uplink.*";

				/// <summary>
				///     «Синхронизировать»: 1 - синхронизировать время с анализатором, 0 - нет.
				/// </summary>
				public const string Synct = "server.uplink.synct";

				/// <summary>
				///     IP-адрес анализатора.
				/// </summary>
				public const string UplinkIp = "server.uplink.ip";

				/// <summary>
				///     Порт анализатора.
				/// </summary>
				public const string UplinkPort = "server.uplink.port";

				/// <summary>
				///     Пароль для связи с анализатором.
				/// </summary>
				public const string UplinkPassword = "server.uplink.password";
			}
		}

		/// <summary>
		/// Keys under the "video" root. Per-input keys take the input number in slot {0}.
		/// </summary>
		public static class Video
		{
			public const string Mask = "video";
			public const string AllVideoProperty = "video.*";
			public const string Mode = "video.mode";
			public const string AllModeProperty = "video.mode.*";
			public const string AnalogCamsCount = "video.totalChannels";
			public const string IpCamsCount = "video.ipcams";
			public const string Devices = "video.devices";
			public const string ArchOut = "video.archout";
			public const string Out = "video.out";
			public const string Inputs = "video.inputs";

			public static class Input
			{
				public const string InputMask = "video.input";
				public const string InputMaskFull = "video.input.[{0}]";
				/// <summary>
				/// The wildcard variants differ only in depth, from two to five "*" levels under
				/// "video.input". Each one reaches keys exactly that many segments deep.
				/// </summary>
				public const string AllInputProperty = "video.input.*.*";
				public const string AllInputProperty1 = "video.input.*.*.*";
				public const string AllInputProperty2 = "video.input.*.*.*.*";
				public const string AllInputProperty3 = "video.input.*.*.*.*.*";
				/// <summary>
				/// Slot {0} fixes one input, and "*" takes every direct child of it, e.g.
				/// "video.input.[1].*".
				/// </summary>
				public const string AllInputProperty4 = "video.input.[{0}].*";
				public const string AllInputProperty5 = "video.input.[{0}].*.*";

				/// <summary>
				///     Поддержка звука для видеовхода.
				/// </summary>
				public const string AudioCodec = "video.input.[{0}].AudioCodec";

				/// <summary>
				/// The "…Full" forms append a second bracketed slot, such as a mode name ("day",
				/// "night", "min") or a codec index, to the key above. They need two format
				/// arguments.
				/// </summary>
				public const string AudioCodecFull = "video.input.[{0}].AudioCodec.[{1}]";

				/// <summary>
				///     Номер видеовхода, с которым в данный момент ведется запись в архив.
				///     (Для записи с прямого эфира ArchCellNo=CellNo).
				/// </summary>
				public const string CellNo = "video.input.[{0}].cellno";

				/// <summary>
				/// Read together with CellNo. When recording live, the two hold the same input
				/// number.
				/// </summary>
				public const string ArchCellNo = "video.input.[{0}].archcellno";

				/// <summary>
				///     Свойство "Логин для доступа к камере (TCP)".
				/// </summary>
				public const string UserName = "video.input.[{0}].username";

				/// <summary>
				///     Свойство "Пароль для доступа к камере (TCP)".
				/// </summary>
				public const string CamPassword = "video.input.[{0}].cam_password";

				/// <summary>
				///     Камера Axis PTZ. Логин для доступа к ptz-сервису
				/// </summary>
				public const string AxisPtzUsername = "video.input.[{0}].axis_ptz_username";

				/// <summary>
				///     Камера Axis PTZ. Пароль для доступа к ptz-сервису
				/// </summary>
				public const string AxisPtzCamPsw = "video.input.[{0}].axis_ptz_cam_psw";

				/// <summary>
				/// The plain key and the "Full" key with a second slot follow the same pattern as
				/// the other multi-prefix properties below.
				/// </summary>
				public const string BFrames = "video.input.[{0}].BFrames";
				public const string BFramesFull = "video.input.[{0}].BFrames.[{1}]";

				/// <summary>
				///     "Яркость" видеовхода.
				/// </summary>
				public const string Brightness = "video.input.[{0}].brightness";

				/// <summary>
				///     "Контраст" видеовхода.
				/// </summary>
				public const string Contract = "video.input.[{0}].contrast";

				/// <summary>
				///     "Автоматическая регулировка усиления" видеовхода.
				/// </summary>
				public const string Amplification = "video.input.[{0}].agc";

				/// <summary>
				///     Надпись на транспаранте видеовхода.
				/// </summary>
				public const string Caption = "video.input.[{0}].caption";
				/// <summary>
				/// Parallel to Server.CaptionText, but scoped to one input.
				/// </summary>
				public const string CaptionText = "video.input.[{0}].caption.text";
				public const string Title1251 = "video.input.[{0}].title1251";
				public const string CamModel = "video.input.[{0}].cammodel";
				public const string Location1251 = "video.input.[{0}].location1251";
				public const string MediaType = "video.input.[{0}].mediatype";
				public const string Deinterlace = "video.input.[{0}].deinterlace";
				public const string Enabled = "video.input.[{0}].enabled";
				public const string Source = "video.input.[{0}].source";
				public const string Saturation = "video.input.[{0}].saturation";
				public const string ImageTransformation = "video.input.[{0}].imagetransformation";

				/// <summary>
				///     Свойство "RTSP порт".
				/// </summary>
				public const string Port = "video.input.[{0}].port";

				/// <summary>
				///     Свойство "HTTP порт".
				/// </summary>
				public const string Port2 = "video.input.[{0}].port2";

				/// <summary>
				///     Свойство "Размер области маскирования по вертикали"
				///     Значение свойства video.input.[1].privmaskH - размер области маскирования видо по вертикали
				/// </summary>
				public const string PrivMaskH = "video.input.[{0}].privmaskH";

				/// <summary>
				///     Свойство "Y-координата области маскирования"
				///     Значение свойства video.input.[1].privmaskY - Y-координата области маскирования
				/// </summary>
				public const string PrivmaskY = "video.input.[{0}].privmaskY";

				/// <summary>
				///     Свойство "X-координата области маскирования"
				///     Значение свойства video.input.[1].privmaskX - X-координата области маскирования
				/// </summary>
				public const string PrivmaskX = "video.input.[{0}].privmaskX";

				/// <summary>
				///     Свойство "Ширина области маскирования"
				///     Значение свойства video.input.[1].privmaskW - ширина области маскирования
				/// </summary>
				public const string PrivmaskW = "video.input.[{0}].privmaskW";

				/// <summary>
				///     Свойство "Пропуск_кадров_при_движении"
				///     video.input.[1].motionskip.[day] Пропуск кадров при движении - день
				///     video.input.[1].motionskip.[night] Пропуск кадров при движении - ночь
				///     video.input.[1].motionskip.[min] Пропуск кадров при движении - вечер/утро
				/// </summary>
				public const string MotionSkip = "video.input.[{0}].motionskip";
				public const string MotionSkipFull = "video.input.[{0}].motionskip.[{1}]";

				/// <summary>
				///     Свойство "Качество_записи" для видеовхода
				///     video.input.[1].quality.[lp] Качество записи - прямой эфир (LP)
				///     video.input.[1].quality.[ap] Качество записи - архив при активности (AP)
				///     video.input.[1].quality.[na] Качество записи - нормальный фон (NA)
				///     video.input.[1].quality.[pa] Качество записи - пороговый фон (PA)
				/// </summary>
				public const string QualityMask = "video.input.[{0}].quality";
				public const string QualityMaskFull = "video.input.[{0}].quality.[{1}]";

				/// <summary>
				///     Свойство "Режим" видеовхода
				///     video.input.[1].mode.[day]    - день
				///     ideo.input.[1].mode.[night] - ночь
				///     video.input.[1].mode.[min] - вечер/утро
				/// </summary>
				public const string InputMode = "video.input.[{0}].mode";
				public const string ModeFull = "video.input.[{0}].mode.[{1}]";

				/// <summary>
				///     Свойство "Пропуск кадров при Зона" для видеовхода
				///     video.input.[1].preddetskip Пропуск кадров при движении в зоне (Zone) обнаружения - общее значение независимо
				///     от производственного календаря или погодных условий
				///     video.input.[1].preddetskip.[day] Пропуск кадров при движении в зоне обнаружения - день
				///     video.input.[1].preddetskip.[night] Пропуск кадров при движении в зоне обнаружения - ночь
				///     video.input.[1].preddetskip.[min] Пропуск кадров при движении в зоне обнаружения - вечер/утро
				/// </summary>
				public const string PredDetSkip = "video.input.[{0}].preddetskip";
				public const string PredDetSkipFull = "video.input.[{0}].preddetskip.[{1}]";

				/// <summary>
				///     Свойство "Детектор_движения"
				///     video.input.[1].motionmode Режим детектора движения - общее значение, независимо от производственного календаря
				///     или текущих погодных условий
				///     video.input.[1].motionmode.[day] Режим детектора движения - день
				///     video.input.[1].motionmode.[night] Режим детектора движения - ночь
				///     video.input.[1].motionmode.[min] Режим детектора движения - вечер/утро
				/// </summary>
				public const string MotionMode = "video.input.[{0}].motionmode";
				public const string MotionModeFull = "video.input.[{0}].motionmode.[{1}]";

				/// <summary>
				///     Свойство "Качество_записи_датчика_движения" для видеовхода
				///     video.input.[1].motionquality Качество записи - Датчик движения
				/// </summary>
				public const string MotionQuality = "video.input.[{0}].motionquality";
				public const string MotionQualityFull = "video.input.[{0}].motionquality.[{1}]";

				/// <summary>
				///     Свойство "Пропуск_кадров_при_движении_в_зоне" для видеовхода является мультипрефиксным
				///     video.input.[1].detskip Пропуск кадров при движении в зоне обнаружения - общее значение независимо от
				///     производственного календаря или погодных условий
				///     video.input.[1].detskip.[day] Пропуск кадров при движении в зоне обнаружения - день
				///     video.input.[1].detskip.[night] Пропуск кадров при движении в зоне обнаружения - ночь
				///     video.input.[1].detskip.[min] Пропуск кадров при движении в зоне обнаружения - вечер/утро
				/// </summary>
				public const string DetSkip = "video.input.[{0}].detskip";
				public const string DetSkipFull = "video.input.[{0}].detskip.[{1}]";

				/// <summary>
				///     Свойство "Режим датчика движения" при тревоге для видеовхода является мультипрефиксным.
				///     По умолчанию, если не указан входящий префикс - режим будет соответствовать текущему дню/ночи/времени суток.
				///     Вы можете указать жестко какой режим нужен. Сейчас он такой-то или другим способом вы этот режим не узнаете.
				///     Для ночи и вечера/утра режим не поддерживается
				///     video.input.[1].alarmmode.[day]
				/// </summary>
				public const string AlarmMode = "video.input.[{0}].alarmmode";
				public const string AlarmModeFull = "video.input.[{0}].alarmmode.[{1}]";

				/// <summary>
				///     Свойство "Задержки при тревоге" для видеовхода
				///     video.input.[1].alarmdelay Задержка при тревоге —– общее значение, независимо от производственного календаря и
				///     текущих погодных условий
				///     video.input.[1].alarmdelay.[day] –– Задержка при тревоге днем
				///     video.input.[1].alarmdelay.[night] –– Задержка при тревоге ночью
				///     video.input.[1].alarmdelay.[min] - Задержка при тревоге вечер/утро
				///     video.input.[1].alarmdelay.[det] –– Задержка при детектировании независимо от тревоги
				/// </summary>
				public const string AlarmDelay = "video.input.[{0}].alarmdelay";
				public const string AlarmDelayFull = "video.input.[{0}].alarmdelay.[{1}]";

				/// <summary>
				///     Свойство "Качество_записи_датчика_движения_при_тревоге" для видеовхода является мультипрефиксным
				///     video.input.[1].alarmquality Качество записи - Датчик движения при тревоге
				/// </summary>
				public const string AlarmQuality = "video.input.[{0}].alarmquality";
				public const string AlarmQualityFull = "video.input.[{0}].alarmquality.[{1}]";

				/// <summary>
				///     Свойство "Предпоказ" для видеовхода
				///     Предпоказ по датчику движения в секундах
				///     <param name="1">- номер видеовхода</param>
				///     Показывает настроечные значения параметра prevrectime
				/// </summary>
				public const string PrevRecTime = "video.input.[{0}].prevrectime";
				public const string PrevRecTimeFull = "video.input.[{0}].prevrectime.[{1}]";

				/// <summary>
				///     Свойство Запись по детектору движения. То есть выполнение для этого видеовхода функции «Записывать изображение в
				///     архив по детектору движения»
				///     Показывает настроечное значение параметра va_rec
				///     video.input.[1].va_rec.[day] –– днем
				///     video.input.[1].va_rec.[night] –– ночью
				///     video.input.[1].va_rec.[min] –– вечер/утро
				/// </summary>
				public const string VaRec = "video.input.[{0}].va_rec";
				public const string VaRecFull = "video.input.[{0}].va_rec.[{1}]";

				/// <summary>
				///     Свойство - Запись по детектору движения при наличии тревожного вывода
				/// </summary>
				public const string VaRecTimeshift = "video.input.[{0}].va_rec_timeshift";

				public const string IFrameInterval = "video.input.[{0}].IFrameInterval";

				/// <summary>
				///     Интервал кадров режиму.
				///     video.input.[1].IFrameInterval.[day] - день
				///     video.input.[1].IFrameInterval.[night] - ночь
				///     video.input.[1].IFrameInterval.[min] - вечер/утро
				/// </summary>
				public const string IFrameIntervalFull = "video.input.[{0}].IFrameInterval.[{1}]";

				/// <summary>
				///     Для оцифровщиков адрес платы, например, dev:82 cell:0 , для видео по IP адрес терминала, например, dev:192.168.2.5
				///     cell:0 , для коммутируемых сетей телефонный номер терминала, например, dev:221 cell:1 (соединение с ivi-2 по
				///     телефону 221)
				/// </summary>
				public const string InputDevice = "video.input.[{0}].device";

				/// <summary>
				///     Для камер по TCP IP-адрес камеры, Плат satsvex2 -5 dev:192.168.44.28 cell:0 Интеллектуальные камеры. Для DH -
				///     dev:192.168.44.28 cell:0 Для HiWatch - dev:192.168.44.28 cell:0 Для DOMO - dev:192.168.44.28 cell:0 Для IQinVision -
				///     dev:192.168.44.44 cell:0 Для Axis - dev:192.168.44.48 cell:0 Для JVC - dev:192.168.44.28 cell:0
				///     Для камер ONVIF при включении параметра камеры «Использовать TCP для получения дополнительного потока» требуется
				///     указать свойство video.input.[1].ip (IP=192.168.0.58)
				/// </summary>
				public const string Ip = "video.input.[{0}].ip";

				/// <summary>
				///     Тайм-аут в секундах. Если в течение таймаута камера не отзывается, то становится недоступной
				/// </summary>
				public const string Timeout = "video.input.[{0}].timeout";

				public const string ExtraID = "video.input.[{0}].ivibrmoid";
				public const string ExtraName = "video.input.[{0}].titleUtf";
				public const string Latitude = "video.input.[{0}].geolat";
				public const string Longitude = "video.input.[{0}].geolon";
				public const string TitleShort = "video.input.[{0}].titleshort";
				public const string HomeAddress = "video.input.[{0}].homeaddress";
				public const string DistrictName = "video.input.[{0}].districtName";
				public const string CameraTypeName = "video.input.[{0}].cameraTypeName";
				public const string AudioSender = "video.input.[{0}].audioSender";
				public const string Url = "video.input.[{0}].url";
				public const string Url2 = "video.input.[{0}].url2";
				public const string Url3 = "video.input.[{0}].url3";

				/// <summary>
				///     "Использовать Proxy": 1 - камера с динамическими адресами использует ivi-server в режиме прокси, 0 - нет.
				/// </summary>
				public const string UseProxy = "video.input.[{0}].use_proxy";

				public const string UseTcpMainStream = "video.input.[{0}].usetcp";
				public const string UseTcpSubStream = "video.input.[{0}].usetcp2";
				public const string UserIcon = "video.input.[{0}].userdata.icon";
				public const string OnvifImagingMoveOptionsContSpeed = "video.input.[{0}].onvifImagingMoveOptionsContSpeed";
				public const string OnvifContZoomVelSpace = "video.input.[{0}].onvifContZoomVelSpace";
				public const string OnvifContPanTiltVelSpace = "video.input.[{0}].onvifContPanTiltVelSpace";
				public const string OnvifPTZZoomVelocity = "video.input.[{0}].OnvifPTZZoomVelocity";

				/// <summary>
				///     Свойство "Порт для связи с onvif устройством" для видеовхода
				///     video.input.[1].portOnvif - для видеовхода с номером ”1”
				/// </summary>
				public const string PortOnvif = "video.input.[{0}].portOnvif";

				/// <summary>
				///     Свойство "Порт для HTTP связи с onvif устройством” для видеовхода
				/// </summary>
				public const string PortHttp = "video.input.[{0}].portHttp";

				/// <summary>
				///     Свойство "Activity Token" для видеовхода. Является мультипрефиксным.
				///     video.input.[1].onvifProfileToken - для видеовхода с номером ”1”;
				/// </summary>
				public const string OnvifProfileToken = "video.input.[{0}].onvifProfileToken";
				public const string OnvifPtzxAddr = "video.input.[{0}].onvifPtzxAddr";
				public const string OnvifVideoSourceToken = "video.input.[{0}].onvifVideoSourceToken";
				public const string OnvifImagingxAddr = "video.input.[{0}].onvifImagingxAddr";
				public const string OnvifEventsUrl = "video.input.[{0}].onvif_events_url";
				/// <summary>
				/// The same string is also declared as PtzInput.PtzAccess. Both refer to one key.
				/// </summary>
				public const string PtzAccess = "video.input.[{0}].ptz.access";

				/// <summary>
				///     Идёт подключение к видеокамере с номером n аппаратуры
				/// </summary>
				public static string Connect = "video.input.[{0}].connect";

				/// <summary>
				///     Отсутствует связь с видеокамерой с номером n аппаратуры
				/// </summary>
				public static string NoSignal = "video.input.[{0}].nosignal";

				/// <summary>
				/// Per-input access flags. Slot {0} is the input number.
				/// </summary>
				public static class Access
				{
					public const string AccessMask = "video.input.[{0}].access";
					public const string Read = "video.input.[{0}].access.read";
					public const string Write = "video.input.[{0}].access.write";
					public const string Play = "video.input.[{0}].access.play";
					public const string Ptz = "video.input.[{0}].access.ptz";
				}

				/// <summary>
				/// Detector keys take the input number in {0} and the detector identifier in {1}.
				/// The zone and row forms take a third index in {2}, counted from 0, so "[24]" is
				/// zone 25.
				/// </summary>
				public static class Detector
				{
					public const string DetectorMask = "video.input.[{0}].detector";
					public const string DetectorMaskFull = "video.input.[{0}].detector.[{1}]";

					/// <summary>
					///     Свойство "Чувствительность" детектора "Датчик движения".
					///     Является мультипрефиксным.
					///     Формат значения: ЗДИ,ЗНФ,ЗПФ
					/// </summary>
					public const string Grade = "video.input.[{0}].detector.[{1}].grade";

					/// <summary>
					///     Свойство "Значения дельты яркости" для детектора "Датчик движения".
					///     Является мультипрефиксным.
					/// </summary>
					public const string Zdiff = "video.input.[{0}].detector.[{1}].zdiff";

					/// <summary>
					///     Свойство "Значения дельты яркости" для детектора "Датчик движения".
					///     video.input.[1].detector.[none].zdiff.[0] - Дельта яркости зона номер 1;
					///     video.input.[1].detector.[none].zdiff.[24] - Дельта яркости зона номер 25;
					///     video.input.[1].detector.[none].zdiff.[48] - Дельта яркости зона номер 49.
					/// </summary>
					public const string ZdiffFull = "video.input.[{0}].detector.[{1}].zdiff.[{2}]";

					/// <summary>
					///     Свойство "Значения быстрого FPS" для детектора "Датчик движения".
					///     Является мультипрефиксным.
					/// </summary>
					public const string FastFps = "video.input.[{0}].detector.[{1}].fastfps";

					/// <summary>
					///     Свойство "Значения медленного FPS" для детектора "Датчик движения".
					///     Является мультипрефиксным.
					/// </summary>
					public const string SlowFps = "video.input.[{0}].detector.[{1}].slowfps";

					/// <summary>
					///     Свойство "Значения строки детектора" для детектора "Датчик движения".
					///     Является мультипрефиксным.
					/// </summary>
					public const string Row = "video.input.[{0}].detector.[{1}].row";

					/// <summary>
					///     Свойство "Значения строки детектора" для детектора "Датчик движения".
					///     video.input.[1].detector.[none].row.[0] - Строка для оценки номер 1
					///     video.input.[1].detector.[none].row.[6] - Строка для оценки номер 7
					///     video.input.[1].detector.[none].row.[12] - Строка для оценки номер 13
					/// </summary>
					public const string RowFull = "video.input.[{0}].detector.[{1}].row.[{2}]";

					/// <summary>
					///     Свойство выбранного детектора движения для видеовхода.
					///     video.input.[1].detector - возвращает идентификатор выбранного детектора движения для видеовхода с номером ”1”.
					///     Поддерживаемые значения, см. в приложении Д «Индексы параметров и значения параметров детекторов движения»
					///     Примечание: Свойство описано как свойство с мультипрефиксом, но sдля выбранного детектора оно мультипрефиксом
					///     не является.
					/// </summary>
					public const string Diff = "video.input.[{0}].detector.[{1}].diff";
				}

				/// <summary>
				/// GPIO pin keys. {0} is the input, and {1} is a pin index or name.
				/// </summary>
				public static class Gpio
				{
					public const string GpioMask = "video.input.[{0}].gpio";
					public const string GpioMaskFull = "video.input.[{0}].gpio.[{1}]";
					public const string Title = "video.input.[{0}].gpio.[{1}].title";
					public const string NumPins = "video.input.[{0}].gpio.numpins";
					public const string NumInPins = "video.input.[{0}].gpio.numinpins";
					public const string NumOutPins = "video.input.[{0}].gpio.numoutpins";

					public static class InPins
					{
						public const string InPinsMask = "video.input.[{0}].gpio.inpins";
						public const string InPinsMaskFull = "video.input.[{0}].gpio.inpins.[{1}]";
						public const string InPinsCaption = "video.input.[{0}].gpio.inpins.[{1}].caption";
						public const string Title1251 = "video.input.[{0}].gpio.inpins.[{1}].title1251";
						public const string MsgOn = "video.input.[{0}].gpio.inpins.[{1}].msg_on";
						public const string MsgOff = "video.input.[{0}].gpio.inpins.[{1}].msg_off";
						public const string OnvifToken = "video.input.[{0}].gpio.inpins.[{1}].token";
					}

					public static class OutPins
					{
						public const string OutPinsMask = "video.input.[{0}].gpio.outpins";
						public const string OutPinsMaskFull = "video.input.[{0}].gpio.outpins.[{1}]";
						public const string OutPinsCaption = "video.input.[{0}].gpio.outpins.[{1}].caption";
						public const string Title1251 = "video.input.[{0}].gpio.outpins.[{1}].title1251";
						public const string MsgOn = "video.input.[{0}].gpio.outpins.[{1}].msg_on";
						public const string MsgOff = "video.input.[{0}].gpio.outpins.[{1}].msg_off";
						public const string OnvifToken = "video.input.[{0}].gpio.outpins.[{1}].token";
					}
				}

				public static class PredDetector
				{
					public const string PredDetectorMask = "video.input.[{0}].preddetector";
					public const string PredDetectorMaskFull = "video.input.[{0}].preddetector.[{1}]";

					/// <summary>
					///     Значения дельты яркости для детектора движения в зоне обнаружения.
					///     Является мультипрефиксным.
					/// </summary>
					public const string Zdiff = "video.input.[{0}].preddetector.[{1}].zdiff";

					/// <summary>
					///     Свойство "Значения дельты яркости" для детектора в зоне обнаружения.
					///     video.input.[1].preddetector.[none].zdiff.[0] возвращает для видеовхода с номером 1 значение для детектора с
					///     идентификатором none. для дельты яркости зона обнаружения номер 1
					///     video.input.[1].preddetector.[none].zdiff.[24] - значения для дельты яркости зона обнаружения номер 25
					///     video.input.[1].preddetector.[none].zdiff.[48] - значения для дельты яркости зона обнаружения номер 49
					/// </summary>
					public const string ZdiffFull = "video.input.[{0}].preddetector.[{1}].zdiff.[{2}]";
				}

				/// <summary>
				/// PtzInptuMask is spelled as it stands. References use that name, so renaming it
				/// means updating every caller.
				/// </summary>
				public static class PtzInput
				{
					/// <summary>
					///     Свойство "PTZ камера" для видеовхода.
					/// </summary>
					public const string PtzInptuMask = "video.input.[{0}].ptz";

					/// <summary>
					///     Свойство "Протокол управления камерой" сервера сети: 0 - для камер, которые управляются через длинный RS-485.
					/// </summary>
					public const string Protocol = "video.input.[{0}].protocol";
					/// <summary>
					/// Duplicates Input.PtzAccess.
					/// </summary>
					public const string PtzAccess = "video.input.[{0}].ptz.access";
					public const string IpPtz = "video.input.[{0}].ptz.ipptz";
					public const string Address = "video.input.[{0}].ptz.address";

					/// <summary>
					/// Formatted with the input number only.
					/// </summary>
					public const string OnvifPresetActiveTourTokenMask =
						"video.input.[{0}].ptz.onviftourtoken"; //Не вошло в спецификацию 4.0.17

					public static class Control
					{
						public const string ControlMask = "video.input.[{0}].ptz.control";

						/// <summary>
						///     Свойство "калибр 1" для настройки движения PTZ-камеры
						///     video.input.[1].ptz.control.calibration1 - калибр 1 для PTZ при скорости 1, устанавливается в единицах ”0” –
						///     ”10000”
						/// </summary>
						public const string Calibration1 = "video.input.[{0}].ptz.control.calibration1";

						/// <summary>
						///     Свойство "Максимальная скорость вращения камеры вверх-вниз в режиме 3D-позиционирования"
						///     video.input.[1].ptz.control.maxzoom - Максимальная скорость вращения камеры вверх-вниз в режиме 3D-позиционирования
						/// </summary>
						public const string MaxZoom = "video.input.[{0}].ptz.control.maxzoom";

						/// <summary>
						///     Свойство "Интерполяция для вертикальной скорости"
						///     video.input.[1].ptz.control.interpolation_vert - Интерполяция для вертикальной скорости PTZ-камеры
						///     устанавливается значения 0 (нет), 1 (да)
						/// </summary>
						public const string InterpolationVert = "video.input.[{0}].ptz.control.interpolation_vert";

						/// <summary>
						///     Свойство "Интерполяция для горизонтальной скорости"
						///     video.input.[1].ptz.control.interpolation_horiz - Интерполяция для горизонтальной скорости PTZ-камеры
						///     устанавливаются значения ”0” (нет), ”1” (да)
						/// </summary>
						public const string InterpolationHoriz = "video.input.[{0}].ptz.control.interpolation_horiz";

						/// <summary>
						///     Свойство "Хост управления" PTZ камерой
						///     video.input.[1].ptz.control.camhost -хост управления PTZ камерой (0 или индекс видеовхода)
						/// </summary>
						public const string CamHost = "video.input.[{0}].ptz.control.camhost";

						/// <summary>
						///     Свойство "Номер группы" видеокамер
						///     video.input.[1].ptz.control.camno -номер группы видеокамер для PTZ камеры
						/// </summary>
						public const string CamNo = "video.input.[{0}].ptz.control.camno";

						/// <summary>
						///     Свойство "Точки управления" PTZ камерой для видеовхода
						///     video.input.[1].ptz.control.points - координатные точки управления PTZ камерой задаются по числу заявленных
						///     точек
						/// </summary>
						public const string Points = "video.input.[{0}].ptz.control.points";
					}
				}

				/// <summary>
				/// {0} is the input, and {1} is the tour name as the camera reports it, e.g.
				/// "Tour_2".
				/// </summary>
				public static class Tours
				{
					/// <summary>
					///     //Не вошло в спецификацию 4.0.17
					///     Свойство Имя тура. Является мультипрефиксным. Формат имени тура определён стандартом Onvif.
					///     video.input.[1].tour.[Tour_2].title1251
					///     для видеовхода 1, тура c именем Tour_2 - "Имя тура".
					/// </summary>
					public const string OnvifPresetTourTitle1251Mask = "video.input.[{0}].tour.[{1}].title1251";

					/// <summary>
					///     //Не вошло в спецификацию 4.0.17
					///     Свойство "Идентификатор тура" для видеовхода. Является мультипрефиксным.
					///     video.input.[1].tour.[Tour_2].token - для видеовхода 1, тура c именем Tour_2 - "Идентификатор тура".
					/// </summary>
					public const string OnvifPresetTourTokenMask = "video.input.[{0}].tour.[{1}].token";
				}
			}

			/// <summary>
			/// Capture device keys. {0} is the device index.
			/// </summary>
			public static class Device
			{
				public const string DeviceMask = "video.device";
				public const string DeviceMaskFull = "video.device.[{0}]";
				public const string AllDeviceProperty = "video.device.*.*";
				public const string AllDeviceProperty1 = "video.device.*.*.*";
				public const string Enabled = "video.device.[{0}].enabled";
				public const string IsHsi = "video.device.[{0}].isHSI";
				public const string IsCx = "video.device.[{0}].isCX";
			}
		}

		/// <summary>
		/// Keys under the "audio" root. The numbered wildcards again differ only by depth.
		/// </summary>
		public static class Audio
		{
			public const string Mask = "audio";
			public const string AllAudioProperty = "audio.*";
			public const string AllAudioProperty1 = "audio.*.*";
			public const string AllAudioProperty2 = "audio.*.*.*";
			public const string AllAudioProperty3 = "audio.*.*.*.*";
			public const string Devices = "audio.devices";
			public const string Inputs = "audio.inputs";

			public static class Input
			{
				public const string InputMask = "audio.input";
				public const string InputMaskFull = "audio.input.[{0}]";
				public const string AllInputProperty = "audio.input.[{0}].*";
				public const string AllInputProperty1 = "audio.input.[{0}].*.*";
				public const string Device = "audio.input.[{0}].device";
				public const string Caption = "audio.input.[{0}].caption";
				public const string CaptionText = "audio.input.[{0}].caption.text";
				public const string Enabled = "audio.input.[{0}].enabled";
				public const string Recorded = "audio.input.[{0}].recorded";
				/// <summary>
				/// The second slot selects a variant of the recorded flag, in the same way as the
				/// multi-prefix video properties.
				/// </summary>
				public const string RecordedFull = "audio.input.[{0}].recorded.[{1}]";

				public static class Access
				{
					public const string AccessMask = "audio.input.[{0}].access";
					public const string Read = "audio.input.[{0}].access.read";
					public const string Write = "audio.input.[{0}].access.write";
					public const string Play = "audio.input.[{0}].access.play";
				}
			}
		}

		public static class Hw
		{
			public const string Mask = "hw";
			public const string AllHwProperties = "hw.*";
			public const string AllHwProperties1 = "hw.*.*";
			public const string AllHwProperties2 = "hw.*.*.*";
			public const string AllHwProperties3 = "hw.*.*.*.*";

			/// <summary>
			/// Serial port keys. {0} is the port entry index.
			/// </summary>
			public static class Com1
			{
				public const string Com1Mask = "hw.com1";
				public const string Com1MaskFull = "hw.com1.[{0}]";
				public const string AllCom1Property = "hw.com1.*.*";
				public const string AllCom1Property1 = "hw.com1.*.*.*";
				public const string AllCom1Property2 = "hw.com1.*.*.*.*";
				public const string Enabled = "hw.com1.[{0}].enabled";
				public const string Type = "hw.com1.[{0}].type";
			}

			/// <summary>
			/// Contact keys. Unlike the rest of this class, Caption and ContractsMaskFull format as
			/// "hw.[{0}]…" with no "contacts" segment, so they address a different path from the
			/// "*" patterns here.
			/// </summary>
			public static class Contacts
			{
				public const string ContactsMask = "hw.contacts";
				public const string AllCaptions = "hw.contacts.*.caption";
				public const string AllMsgOff = "hw.contacts.*.msg_off";
				public const string AllMsgOn = "hw.contacts.*.msg_on";
				public const string ContractsMaskFull = "hw.[{0}]";
				public const string Enabled = "hw.contacts.enabled";
				public const string NumPins = "hw.contacts.numPins";
				public const string Inversion = "hw.contacts.inversion";
				public const string Caption = "hw.[{0}].caption";
				/// <summary>
				/// MsgOff and MsgOn are the same strings as AllMsgOff and AllMsgOn. They are
				/// wildcard patterns, not per-contact keys.
				/// </summary>
				public const string MsgOff = "hw.contacts.*.msg_off";
				public const string MsgOn = "hw.contacts.*.msg_on";

				public static class Access
				{
					public const string AccessMask = "hw.contacts.access";
					public const string AllAccessProperty = "hw.contacts.access.*";
					public const string AccessCaption = "hw.contacts.access.*.caption";
					public const string AccessMsgOff = "hw.contacts.access.*.msg_off";
					public const string AccessMsgOn = "hw.contacts.access.*.msg_on";
					public const string Read = "hw.contacts.access.read";
				}
			}

			public static class HwAccess
			{
				public const string AccessMask = "hw.access";
				public const string Read = "hw.access.read";
				public const string Play = "hw.access.play";
				public const string Ptz = "hw.access.ptz";
			}
		}

		public static class Recorder
		{
			public const string Mask = "recorder";

			public static class Storage
			{
				public const string StorageMask = "recorder.storage";
				public const string AllStorageProperty = "recorder.storage.*";
				public const string AllStorageProperty1 = "recorder.storage.*.*";
				public const string AllStorageProperty2 = "recorder.storage.*.*.*";
				public const string Boot = "recorder.storage.boot";
				public const string Speed = "recorder.storage.speed";
				public const string Smart = "recorder.storage.smart";
				public const string Enabled = "recorder.storage.enabled";
				public const string TotalMem = "recorder.storage.total_mem";
			}
		}

		/// <summary>
		/// AllSecurityProperty reaches exactly three levels below "security", e.g.
		/// "security.user.[2].login".
		/// </summary>
		public static class Security
		{
			public const string Mask = "security";
			public const string AllSecurityProperty = "security.*.*.*";
			public const string Users = "security.users";
			public const string MaxUserId = "security.maxuserid";

			public static class User
			{
				public const string UserMask = "security.user";
				public const string UserFullMask = "security.user.[{0}]";
				public const string Id = "security.user.[{0}].id";
				public const string Login = "security.user.[{0}].login";
				public const string Password = "security.user.[{0}].password";
				public const string AccessLevel = "security.user.[{0}].accesslevel";
				public const string TxLimit = "security.user.[{0}].txlimit";
				public const string Enabled = "security.user.[{0}].enabled";

				/// <summary>
				/// {0} is the user identifier. The chunk masks add a camera or sound channel in
				/// {1}.
				/// </summary>
				public static class Deny
				{
					public const string DenyMask = "security.user.[{0}].deny";
					/// <summary>
					/// Reaches every flag of every user's deny branch, two levels below "deny".
					/// </summary>
					public const string AllDenyProperty = "security.user.*.deny.*.*";

					public static class Camera
					{
						public const string CameraMask = "security.user.[{0}].deny.camera";
						public const string Read = "security.user.[{0}].deny.camera.read";
						public const string Write = "security.user.[{0}].deny.camera.write";
						public const string Play = "security.user.[{0}].deny.camera.play";
						public const string Ptz = "security.user.[{0}].deny.camera.ptz";
						public const string ReadChunkMask = "security.user.[{0}].deny.camera.[{1}].read";
						public const string WriteChunkMask = "security.user.[{0}].deny.camera.[{1}].write";
						public const string PlayChunkMask = "security.user.[{0}].deny.camera.[{1}].play";
						public const string PtzChunkMask = "security.user.[{0}].deny.camera.[{1}].ptz";
					}

					public static class Misc
					{
						public const string MiscMask = "security.user.[{0}].deny.misc";
						public const string Read = "security.user.[{0}].deny.misc.read";
						public const string Write = "security.user.[{0}].deny.misc.write";
						public const string Play = "security.user.[{0}].deny.misc.play";
						public const string Ptz = "security.user.[{0}].deny.misc.ptz";
					}

					public static class Net
					{
						/// <summary>
						/// Only one key here, for the network adapters deny list.
						/// </summary>
						public const string NetAdaptersDenyProperty = "security.user.[{0}].deny.net.adapters";
					}

					public static class Sound
					{
						public const string SoundMask = "security.user.[{0}].deny.sound";
						public const string Read = "security.user.[{0}].deny.sound.read";
						public const string Write = "security.user.[{0}].deny.sound.write";
						public const string Play = "security.user.[{0}].deny.sound.play";
						public const string Ptz = "security.user.[{0}].deny.sound.ptz";
						public const string ReadChunkMask = "security.user.[{0}].deny.sound.[{1}].read";
						public const string PlayChunkMask = "security.user.[{0}].deny.sound.[{1}].play";
						public const string WriteChunkMask = "security.user.[{0}].deny.sound.[{1}].write";
					}
				}
			}
		}

		/// <summary>
		/// The userdata branch with one to three wildcard levels.
		/// </summary>
		public static class UserData
		{
			public const string UserDataBranchName = "userdata";
			public const string All = "userdata.*";
			public const string All2 = "userdata.*.*";
			public const string All3 = "userdata.*.*.*";
		}
	}
}
