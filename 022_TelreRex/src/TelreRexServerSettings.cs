using System;
using System.Diagnostics;
using JetBrains.Annotations;
using TelreRex.Messaging;
using TelreRex.Utils;
using TelreRex;
using TelreRex.Settings;

namespace TelreRex
{
	public class TelreRexServerSettings : NotifyObject
	{
		#region Public Properties

		/// <summary>
		/// This is a read-only, pre-created instance like the other nested groups. Consumers can
		/// subscribe to its change events once, and the instance is never swapped out.
		/// </summary>
		[ServerSetting("access")]
		public TelreRexAccess Access { get; } = new TelreRexAccess();

		[NotNull]
		public TelreRexServer Server { get; }

		[ServerSetting("ptz")]
		public PtzProperties PTZ { get; } = new PtzProperties();

		[ServerSetting("ntp")]
		public NtpProperties NTP { get; } = new NtpProperties();

		/// <summary>
		/// This shares the "uplink" key with Uplink, so both objects are filled from the same
		/// settings group. AuthServer reads only the "ip" and "port" entries, which Uplink also
		/// reads with different types (uint here, int there).
		/// </summary>
		[ServerSetting("uplink")]
		public AuthServerProperties AuthServer { get; } = new AuthServerProperties();

		[ServerSetting("snmp")]
		public SnmpProperties SNMP { get; } = new SnmpProperties();

		[ServerSetting("nat")]
		public NatProperties NAT { get; } = new NatProperties();

		/// <summary>
		/// See AuthServer: this key is shared, and both objects receive the same ip and port
		/// values.
		/// </summary>
		[ServerSetting("uplink")]
		public UplinkProperties Uplink { get; } = new UplinkProperties();

		/// <summary>
		/// There are always exactly four entries, created up front and never replaced. The getter
		/// has no setter, so incoming "timezone" data must fill these existing objects in place.
		/// </summary>
		[ServerSetting("timezone")]
		public TimezoneProperties[] Timezone { get; } = ArrayHelper.CreateArray<TimezoneProperties>(4);

		[ServerSetting("time")]
		public DateTime Time
		{
			// The value is extrapolated, not stored: the last time the server reported plus the
			// time elapsed on the local stopwatch since that report. For example, a report of
			// 12:00:00 read 90 seconds later returns 12:01:30.
			get => _time + _timeTrack.Elapsed;
			// Change notification is raised only when the reported base value differs. The
			// extrapolated getter keeps advancing without raising PropertyChanged, so bound views
			// must poll it to see the clock move.
			private set
			{
				// The stopwatch restarts before the new value is stored, so that elapsed time is
				// measured from this report. If the order were reversed, the getter could briefly
				// add the old elapsed time to the new base.
				_timeTrack.Restart();
				SetProperty(ref _time, value);
			}
		}

		[ServerSetting("rkey")]
		public string RegKey { get => _regKey; private set => SetProperty(ref _regKey, value); }

		[ServerSetting("rval")]
		public string RegValue { get => _regValue; private set => SetProperty(ref _regValue, value); }

		/// <summary>
		/// Версия программы/прошивки устройства.
		/// Может отображаться как "Версия: 4.0.0.7"
		/// </summary>
		[ServerSetting("video.version")]
		public Version Version { get => _version; private set => SetProperty(ref _version, value); }

		[ServerSetting("Kis64")]
		public bool IsKernel64Bit { get => _isKernel64Bit; private set => SetProperty(ref _isKernel64Bit, value); }

		[ServerSetting("HddHotSwap")]
		public int HotSwapDrivesCount { get => _hotSwapDrivesCount; private set => SetProperty(ref _hotSwapDrivesCount, value); }

		[ServerSetting("scserv")]
		public bool IsScServer { get => _isScServer; private set => SetProperty(ref _isScServer, value); }

		[ServerSetting("comVisible")]
		public bool IsComVisible { get => _isComVisible; private set => SetProperty(ref _isComVisible, value); }

		/// <summary>
		/// Звуковая сирена при тревоге.
		/// </summary>
		[ServerSetting("alarmsound")]
		public bool IsAlarmSoundOn { get => _isAlarmSoundOn; private set => SetProperty(ref _isAlarmSoundOn, value); }

		[ServerSetting("DHinvC")]
		public bool IsDHInvC { get => _isDhInvC; private set => SetProperty(ref _isDhInvC, value); }

		/// <summary>
		/// d7
		/// </summary>
		[ServerSetting("d7")]
		public bool IsD7 { get => _isD7; private set => SetProperty(ref _isD7, value); }

		[ServerSetting("mdr")]
		public bool IsMDR { get => _isMdr; private set => SetProperty(ref _isMdr, value); }

		[ServerSetting("inn")]
		public string Inn { get => _inn; private set => SetProperty(ref _inn, value); }

		/// <summary>
		/// Время включения устройства.
		/// </summary>
		[ServerSetting("service.boot")]
		public DateTime BootTime { get => _bootTime; private set => SetProperty(ref _bootTime, value); }

		[ServerSetting("bcast")]
		public string BroadcastAddress { get => _broadcastAddress; private set => SetProperty(ref _broadcastAddress, value); }

		/// <summary>
		/// Название устройства.
		/// </summary>
		[PublicAPI]
		public string Caption => Title1251 ?? CaptionOldEncoding;

		[ServerSetting("caption.text")]
		private string CaptionOldEncoding { get => _caption; set => SetProperty(ref _caption, value, nameof(Caption)); }

		/// <summary>
		/// The setting is read with the 1251 encoding flag. Like CaptionOldEncoding, it notifies as
		/// Caption, so a change to either source refreshes the single public value.
		/// </summary>
		[ServerSetting("title1251", IsEncoding1251 = true)]
		private string Title1251 { get => _title1251; set => SetProperty(ref _title1251, value, nameof(Caption)); }

		[ServerSetting("checkver")]
		public string CheckVer { get => _checkVer; private set => SetProperty(ref _checkVer, value); }

		[ServerSetting("currenttz")]
		public int CurrentTimeZone { get => _currentTimeZone; private set => SetProperty(ref _currentTimeZone, value); }

		/// <summary>
		/// Out скорость на 1 канале
		/// </summary>
		[ServerSetting("eth0outspeed")]
		public int Eth0OutSpeed { get => _eth0OutSpeed; private set => SetProperty(ref _eth0OutSpeed, value); }

		/// <summary>
		/// Out скорость на 4 канале
		/// </summary>
		[ServerSetting("eth3outspeed")]
		public int Eth3OutSpeed { get => _eth3OutSpeed; private set => SetProperty(ref _eth3OutSpeed, value); }

		/// <summary>
		/// eth0
		/// </summary>
		[ServerSetting("eth0")]
		public bool HasNetworkAdapter { get => _eth0; private set => SetProperty(ref _eth0, value); }

		/// <summary>
		/// eth1
		/// </summary>
		[ServerSetting("eth1")]
		public bool HasNetworkAdapter2 { get => _eth1; private set => SetProperty(ref _eth1, value); }

		/// <summary>
		/// eth2
		/// </summary>
		[ServerSetting("eth2")]
		public bool HasNetworkAdapter3 { get => _eth2; private set => SetProperty(ref _eth2, value); }

		/// <summary>
		/// eth3
		/// </summary>
		[ServerSetting("eth3")]
		public bool HasNetworkAdapter4 { get => _eth3; private set => SetProperty(ref _eth3, value); }

		/// <summary>
		/// In eth1
		/// </summary>
		[ServerSetting("eth1inspeed")]
		public int Eth1InSpeed { get => _eth1InSpeed; private set => SetProperty(ref _eth1InSpeed, value); }

		/// <summary>
		/// In eth2
		/// </summary>
		[ServerSetting("eth2inspeed")]
		public int Eth2InSpeed { get => _eth2InSpeed; private set => SetProperty(ref _eth2InSpeed, value); }

		[ServerSetting("gateway")]
		public string Gateway { get => _gateway; private set => SetProperty(ref _gateway, value); }

		[ServerSetting("gateway2")]
		public string Gateway2 { get => _gateway2; private set => SetProperty(ref _gateway2, value); }

		[ServerSetting("gateway3")]
		public string Gateway3 { get => _gateway3; private set => SetProperty(ref _gateway3, value); }

		/// <summary>
		/// The "gateway1" key maps to the fourth gateway, not the first. The same pattern holds for
		/// ip1, mask1 and dhcp1, while the unsuffixed keys belong to eth0 and the keys ending in 2
		/// and 3 belong to eth1 and eth2.
		/// </summary>
		[ServerSetting("gateway1")]
		public string Gateway4 { get => _gateway4; private set => SetProperty(ref _gateway4, value); }

		/// <summary>
		/// Серийный номер устройства
		/// </summary>
		[ServerSetting("id")]
		public string ID { get => _id; private set => SetProperty(ref _id, value); }

		/// <summary>
		/// IP адрес сервера на eth0.
		/// </summary>
		[ServerSetting("ip")]
		public string IP { get => _ip0; private set => SetProperty(ref _ip0, value); }

		/// <summary>
		/// IP адрес сервера на eth1.
		/// </summary>
		[ServerSetting("ip2")]
		public string IP2 { get => _ip1; private set => SetProperty(ref _ip1, value); }

		/// <summary>
		/// IP адрес сервера на eth2.
		/// </summary>
		[ServerSetting("ip3")]
		public string IP3 { get => _ip2; private set => SetProperty(ref _ip2, value); }

		/// <summary>
		/// IP адрес сервера на eth3.
		/// </summary>
		[ServerSetting("ip1")]
		public string IP4 { get => _ip3; private set => SetProperty(ref _ip3, value); }

		/// <summary>
		/// Маска IP адреса на eth0
		/// </summary>
		[ServerSetting("mask")]
		public string Mask { get => _mask0; private set => SetProperty(ref _mask0, value); }

		/// <summary>
		/// Маска IP адреса на eth1
		/// </summary>
		[ServerSetting("mask2")]
		public string Mask2 { get => _mask1; private set => SetProperty(ref _mask1, value); }

		/// <summary>
		/// Маска IP адреса на eth2
		/// </summary>
		[ServerSetting("mask3")]
		public string Mask3 { get => _mask2; private set => SetProperty(ref _mask2, value); }

		/// <summary>
		/// Маска IP адреса на eth3
		/// </summary>
		[ServerSetting("mask1")]
		public string Mask4 { get => _mask3; private set => SetProperty(ref _mask3, value); }

		/// <summary>
		/// MAC адрес сетевого интерфейса eth0
		/// </summary>
		[ServerSetting("mac0")]
		public string Mac0 { get => _mac0; private set => SetProperty(ref _mac0, value); }

		/// <summary>
		/// MAC адрес сетевого интерфейса eth1
		/// Если сетевой интерфейс не поддерживается, указывается другой MAC адрес например 54:54:54:54:54:5D
		/// </summary>
		[ServerSetting("mac1")]
		public string Mac1 { get => _mac1; private set => SetProperty(ref _mac1, value); }

		/// <summary>
		/// MAC адрес сетевого интерфейса eth2.
		/// Если сетевой интерфейс не поддерживается, указывается другой MAC адрес например 54:54:54:54:54:5E
		/// </summary>
		[ServerSetting("mac2")]
		public string Mac2 { get => _mac2; private set => SetProperty(ref _mac2, value); }

		/// <summary>
		/// MAC адрес сетевого интерфейса eth3
		/// Если сетевой интерфейс не поддерживается, указывается другой MAC адрес например 54:54:54:54:54:5F.
		/// </summary>
		[ServerSetting("mac3")]
		public string Mac3 { get => _mac3; private set => SetProperty(ref _mac3, value); }

		/// <summary>
		/// Разрешить получение настроек IP автоматически от DHCP сервера на eth0.
		/// 1 - получать, 0 - не получать.
		/// </summary>
		[ServerSetting("dhcp")]
		public bool DHCP { get => _dhcp; private set => SetProperty(ref _dhcp, value); }

		/// <summary>
		/// Разрешить получение настроек IP автоматически от DHCP сервера на eth1. 1 - получать, 0 - не получать.
		/// </summary>
		[ServerSetting("dhcp2")]
		public bool DHCP2 { get => _dhcp2; private set => SetProperty(ref _dhcp2, value); }

		/// <summary>
		/// Разрешить получение настроек IP автоматически от DHCP сервера на eth2. 1 - получать, 0 - не получать.
		/// </summary>
		[ServerSetting("dhcp3")]
		public bool DHCP3 { get => _dhcp3; private set => SetProperty(ref _dhcp3, value); }

		/// <summary>
		/// Разрешить получение настроек IP автоматически от DHCP сервера на eth3. 1 – получать, 0 – не получать.
		/// </summary>
		[ServerSetting("dhcp1")]
		public bool DHCP4 { get => _dhcp4; private set => SetProperty(ref _dhcp4, value); }

		[ServerSetting("proxy_ip")]
		public string ProxyHost { get => _proxyHost; private set => SetProperty(ref _proxyHost, value); }

		[ServerSetting("proxy_port")]
		public int ProxyPort { get => _proxyPort; private set => SetProperty(ref _proxyPort, value); }

		[ServerSetting("proxy_username")]
		public string ProxyUsername { get => _proxyUsername; private set => SetProperty(ref _proxyUsername, value); }

		[ServerSetting("proxy_password")]
		public string ProxyPassword { get => _proxyPassword; private set => SetProperty(ref _proxyPassword, value); }

		/// <summary>
		/// Determines whether it is a Domination server.
		/// </summary>
		[ServerSetting("isDH")]
		public bool IsDH { get => _isDh; private set => SetProperty(ref _isDh, value); }

		/// <summary>
		/// Порт для управления видеосервером по сети
		/// </summary>
		[ServerSetting("port")]
		public int Port { get => _port; private set => SetProperty(ref _port, value); }

		/// <summary>
		/// 365
		/// </summary>
		[ServerSetting("rtcdays")]
		public int RtcDays { get => _rtcDays; private set => SetProperty(ref _rtcDays, value); }

		/// <summary>
		/// 57
		/// </summary>
		[ServerSetting("rtcprevday")]
		public int RtcPrevDay { get => _rtcPrevDay; private set => SetProperty(ref _rtcPrevDay, value); }

		/// <summary>
		/// Предыдущая метка основного процессора реального времени. Хрантися пока по ней еще время. 3682567433
		/// </summary>
		[ServerSetting("rtcprevstamp")]
		public uint RtcPrevStamp { get => _rtcPrevStamp; private set => SetProperty(ref _rtcPrevStamp, value); }

		/// <summary>
		/// Время сохранения видеосервера.
		/// </summary>
		[ServerSetting("savetime")]
		public DateTime SaveTime { get => _saveTime; private set => SetProperty(ref _saveTime, value); }

		/// <summary>
		/// Текущая загрузка процессора.
		/// </summary>
		[ServerSetting("speed")]
		public int CPULoad { get => _speed; private set => SetProperty(ref _speed, value); }

		/// <summary>
		/// Номер стикера.
		/// </summary>
		[ServerSetting("sticker")]
		public string Sticker { get => _sticker; private set => SetProperty(ref _sticker, value); }

		/// <summary>
		/// 3041949315
		/// </summary>
		[ServerSetting("sysprevstamp")]
		public uint SysPrevStamp { get => _sysPrevStamp; private set => SetProperty(ref _sysPrevStamp, value); }

		/// <summary>
		/// Время оффсет в секундах с начала эпохи. Например для Irkutsk TimeOffset = 28800 ну или "8:00:00". Относится к <see cref="CurrentTimeZone"/>.
		/// </summary>
		[ServerSetting("timeoffset")]
		public TimeSpan TimeOffset { get => _timeOffset; private set => SetProperty(ref _timeOffset, value); }

		/// <summary>
		/// Смещение текущего времени.
		/// </summary>
		[ServerSetting("timeoffset2")]
		public TimeSpan TimeOffset2 { get => _timeOffset2; private set => SetProperty(ref _timeOffset2, value); }

		/// <summary>
		/// Максимальная скорость на первом канале в Мб/с (мегаБИТ/секунда).
		/// </summary>
		[ServerSetting("eth0spid")]
		public int Eth0MaxSpeed { get => _eth0Spid; private set => SetProperty(ref _eth0Spid, value); }

		/// <summary>
		/// Максимальная скорость на втором канале в Мб/с (мегаБИТ/секунда).
		/// </summary>
		[ServerSetting("eth1spid")]
		public int Eth1MaxSpeed { get => _eth1Spid; private set => SetProperty(ref _eth1Spid, value); }

		/// <summary>
		/// Максимальная скорость на третьем канале в Мб/с (мегаБИТ/секунда).
		/// </summary>
		[ServerSetting("eth2spid")]
		public int Eth2MaxSpeed { get => _eth2Spid; private set => SetProperty(ref _eth2Spid, value); }

		/// <summary>
		/// Максимальная скорость на четвёртом канале в Мб/с (мегаБИТ/секунда).
		/// </summary>
		[ServerSetting("eth3spid")]
		public int Eth3MaxSpeed { get => _eth3Spid; private set => SetProperty(ref _eth3Spid, value); }

		/// <summary>
		/// Максимальная скорость канала связи видеосервера <see cref="AuthServer"/>.
		/// </summary>
		[ServerSetting("uplinkspeed")]
		public int UplinkSpeed { get => _uplinkSpeed; private set => SetProperty(ref _uplinkSpeed, value); }

		[ServerSetting("longTermHDNum")]
		public int LongTermDrivesCount { get => _longTermHddNum; private set => SetProperty(ref _longTermHddNum, value); }

		/// <summary>
		/// This is created once with a null argument and exposed without a setter, so updates to
		/// "longTermCamMask" must modify this instance rather than replace it.
		/// </summary>
		[ServerSetting("longTermCamMask")]
		public ArrayProperties<string> LongTermCamMask { get; } = new ArrayProperties<string>(null);

		[ServerSetting("onvifcamlogin")]
		public string OnvifCamLogin { get => _onvifCamLogin; private set => SetProperty(ref _onvifCamLogin, value); }

		[ServerSetting("onvifcampassword")]
		public string OnvifCamPassword { get => _onvifCamPassword; private set => SetProperty(ref _onvifCamPassword, value); }

		[ServerSetting("archiveEncryption")]
		public bool IsArchiveEncryptionEnabled { get => _isArchiveEncryptionEnabled; private set => SetProperty(ref _isArchiveEncryptionEnabled, value); }

		[ServerSetting("password")]
		public string ArchiveEncryptionPassword { get => _archiveEncryptionPassword; private set => SetProperty(ref _archiveEncryptionPassword, value); }

		[ServerSetting("ModelFeature")]
		public string ModelFeature { get => _modelFeature; private set => SetProperty(ref _modelFeature, value); }

		/// <summary>
		/// Видеосервер подключен к локальной сети без доступа в интернет.
		/// Отображать далее дату до которой действует лицензии.
		/// </summary>
		[ServerSetting("NoNet")]
		public bool NoNet { get => _noNet; private set => SetProperty(ref _noNet, value); }

		[ServerSetting("maxframesize")]
		public int MaxFrameSize { get => _maxframesize; private set => SetProperty(ref _maxframesize, value); }

		[ServerSetting("maxframesize2")]
		public int MaxFrameSize2 { get => _maxframesize2; private set => SetProperty(ref _maxframesize2, value); }

		[ServerSetting("brmoendpoint")]
		public string RedirectServerEndpoint { get => _redirectServerEndpoint; private set => SetProperty(ref _redirectServerEndpoint, value); }

		/// <summary>
		/// Порт HTTP json/https видеосервера
		/// </summary>
		[ServerSetting("httpdigestport")]
		public int HttpDigestPort { get => _httpdigestport; private set => SetProperty(ref _httpdigestport, value); }

		/// <summary>
		/// Порт для подключения по протоколу ивитрансл
		/// </summary>
		[ServerSetting("httpiviport")]
		public int HttpIviPort { get => _httpiviport; private set => SetProperty(ref _httpiviport, value); }

		/// <summary>
		/// Номер порта для подключения по протоколу ивитрансл
		/// </summary>
		[ServerSetting("httpiviport1")]
		public int HttpIviPort1 { get => _httpiviport1; private set => SetProperty(ref _httpiviport1, value); }

		/// <summary>
		/// httpiviportauth
		/// </summary>
		[ServerSetting("httpiviportauth")]
		public int HttpIviPortAuth { get => _httpiviportauth; private set => SetProperty(ref _httpiviportauth, value); }

		/// <summary>
		/// httpiviportauth1
		/// </summary>
		[ServerSetting("httpiviportauth1")]
		public int HttpIviPortAuth1 { get => _httpiviportauth1; private set => SetProperty(ref _httpiviportauth1, value); }

		/// <summary>
		/// Имя (login) пользователя используемое с протоколом ивитрансл
		/// </summary>
		[ServerSetting("iviusername", IsEncodingUtf8 = true, IsIntegration = true)]
		public string Iviusername { get => _iviusername; private set => SetProperty(ref _iviusername, value); }

		[ServerSetting("apifeatures")]
		public DominationApiFeatures ApiFeatures { get => _apiFeatures; private set => SetProperty(ref _apiFeatures, value); }

		/// <summary>
		/// Порт RTSP
		/// </summary>
		[ServerSetting("rtspport")]
		public int RtspPort { get => _rtspPort; private set => SetProperty(ref _rtspPort, value); }

		/// <summary>
		/// Использование веб интерфейса видеосервера.
		/// </summary>
		[ServerSetting("disableWebInterface")]
		public int DisableWebInterface
		{
			get => _disableWebInterface;
			private set => SetProperty(ref _disableWebInterface, value);
		}

		#endregion

		#region Public Types

		public class SnmpProperties : NotifyObject
		{
			private bool _isEnabled;
			private bool _exists;
			private string _trapIP;
			/// <summary>
			/// This is unsigned, as is the AuthServer port, while the other ports in this class are
			/// int. Any conversion of values between them has to respect the difference in range.
			/// </summary>
			private uint _trapPort;

			[ServerSetting("enabled")]
			public bool IsEnabled { get => _isEnabled; private set => SetProperty(ref _isEnabled, value); }

			[ServerSetting("exists")]
			public bool Exists { get => _exists; private set => SetProperty(ref _exists, value); }

			[ServerSetting("trapip")]
			public string TrapIP { get => _trapIP; private set => SetProperty(ref _trapIP, value); }

			[ServerSetting("trapport")]
			public uint TrapPort { get => _trapPort; private set => SetProperty(ref _trapPort, value); }
		}

		public class UplinkProperties : NotifyObject
		{
			private bool _isSyncT;
			private int _connectedPort;
			private string _connectedIP;
			private bool _isConnected;
			private string _password;
			private int _port;
			private string _ip;

			[ServerSetting("ip")]
			public string IP { get => _ip; private set => SetProperty(ref _ip, value); }

			[ServerSetting("port")]
			public int Port { get => _port; private set => SetProperty(ref _port, value); }

			/// <summary>
			/// Используется для синхронизации при подключении к EXC серверу.
			/// </summary>
			[ServerSetting("passwd")]
			public string Password { get => _password; private set => SetProperty(ref _password, value); }

			/// <summary>
			/// Состояние подключения к параметрам канала связи.
			/// </summary>
			[ServerSetting("connected")]
			public bool IsConnected { get => _isConnected; private set => SetProperty(ref _isConnected, value); }

			/// <summary>
			/// IP-адрес сервиса канала связи. Отображается как API на EXC сервере.
			/// </summary>
			[ServerSetting("connected_ip")]
			public string ConnectedIP { get => _connectedIP; private set => SetProperty(ref _connectedIP, value); }

			/// <summary>
			/// Порт с которым происходит подключение канала связи.
			/// </summary>
			[ServerSetting("connected_port")]
			public int ConnectedPort { get => _connectedPort; private set => SetProperty(ref _connectedPort, value); }

			/// <summary>
			/// Outbound access synchronization
			/// </summary>
			[ServerSetting("synct")]
			public bool IsSyncT { get => _isSyncT; private set => SetProperty(ref _isSyncT, value); }
		}

		public class PtzProperties : NotifyObject
		{
			private int _baudrate;

			[ServerSetting("baudrate")]
			public int Baudrate { get => _baudrate; private set => SetProperty(ref _baudrate, value); }
		}

		public class NtpProperties : NotifyObject
		{
			private int _timezoneOffset;
			private string _serverAddress;

			[ServerSetting("ntptzoffset")]
			public int TimezoneOffset { get => _timezoneOffset; private set => SetProperty(ref _timezoneOffset, value); }

			[ServerSetting("ntpserverip")]
			public string ServerAddress { get => _serverAddress; private set => SetProperty(ref _serverAddress, value); }
		}

		public class AuthServerProperties : NotifyObject
		{
			private string _address;
			private uint _port;

			/// <summary>
			/// This is derived, not stored. It is true exactly when Address is non-null and
			/// non-empty, so it has no setter and its notification comes from the Address setter.
			/// </summary>
			public bool IsEnabled => string.IsNullOrEmpty(Address) == false;

			[ServerSetting("ip")]
			public string Address
			{
				get => _address;
				private set
				{
					// Capture the derived state before storing. A notification for IsEnabled is
					// raised only when the address moves between empty or null and non-empty, not
					// on every address change.
					bool wasEnabled = IsEnabled;
					SetProperty(ref _address, value);
					if (wasEnabled != IsEnabled)
					{
						OnPropertyChanged(nameof(IsEnabled));
					}
				}
			}

			[ServerSetting("port")]
			public uint Port { get => _port; private set => SetProperty(ref _port, value); }
		}

		public class TimezoneProperties : NotifyObject
		{
			private TimeSpan _start;
			private int _state;

			[ServerSetting("start")]
			public TimeSpan Start { get => _start; internal set => SetProperty(ref _start, value); }

			[ServerSetting("state")]
			public int State { get => _state; internal set => SetProperty(ref _state, value); }

		}

		public class NatProperties : NotifyObject
		{
			private bool _isEnabled;
			private string _address;
			private int _rtspPort;
			private int _httpPort;
			private string _excludeSubnets;

			[ServerSetting("enable")]
			public bool IsEnabled
			{
				get => _isEnabled;
				private set => SetProperty(ref _isEnabled, value);
			}

			[ServerSetting("address")]
			public string Address
			{
				get => _address;
				private set => SetProperty(ref _address, value);
			}

			[ServerSetting("rtsp_port")]
			public int RtspPort
			{
				get => _rtspPort;
				private set => SetProperty(ref _rtspPort, value);
			}

			[ServerSetting("http_port")]
			public int HttpPort
			{
				get => _httpPort;
				private set => SetProperty(ref _httpPort, value);
			}

			[ServerSetting("excludeSubnets")]
			public string ExcludeSubnets
			{
				get => _excludeSubnets;
				private set => SetProperty(ref _excludeSubnets, value);
			}
		}

		#endregion

		#region Implementation details

		private DateTime _time;
		private string _regKey;
		private string _regValue;
		/// <summary>
		/// This default keeps Version non-null, at 1.0.0, until the server reports one, so
		/// consumers can compare it without a null check.
		/// </summary>
		private Version _version = new Version(1, 0, 0);
		private bool _isKernel64Bit;
		private int _hotSwapDrivesCount;
		private bool _isScServer;
		private bool _isComVisible;
		private bool _isAlarmSoundOn;
		private bool _isDhInvC;
		private bool _isD7;
		private bool _isMdr;
		private string _inn;
		private DateTime _bootTime;
		private string _broadcastAddress;
		private string _caption;
		private string _title1251;
		private string _checkVer;
		private int _currentTimeZone;
		private bool _eth0;
		private bool _eth1;
		private bool _eth2;
		private bool _eth3;
		private string _gateway;
		private string _gateway2;
		private string _gateway3;
		private string _gateway4;
		private string _id;
		private string _ip0;
		private string _ip1;
		private string _ip2;
		private string _ip3;
		private string _mask0;
		private string _mask1;
		private string _mask2;
		private string _mask3;
		private string _mac0;
		private string _mac1;
		private string _mac2;
		private string _mac3;
		private bool _dhcp;
		private bool _dhcp2;
		private bool _dhcp3;
		private bool _dhcp4;
		private string _proxyHost;
		private int _proxyPort;
		private string _proxyUsername;
		private string _proxyPassword;
		private bool _isDh;
		private int _port;
		private int _rtcDays;
		private int _rtcPrevDay;
		private uint _rtcPrevStamp;
		private DateTime _saveTime;
		private string _sticker;
		private uint _sysPrevStamp;
		private TimeSpan _timeOffset;
		private TimeSpan _timeOffset2;
		/// <summary>
		/// This is started only by the Time setter. Until the first report, Elapsed is zero and
		/// Time returns the default DateTime.
		/// </summary>
		private readonly Stopwatch _timeTrack = new Stopwatch();
		private bool _noNet;
		private int _eth0Spid;
		private int _eth1Spid;
		private int _eth2Spid;
		private int _eth3Spid;
		private int _speed;
		private int _uplinkSpeed;
		private int _eth0OutSpeed;
		private int _eth3OutSpeed;
		private int _eth1InSpeed;
		private int _eth2InSpeed;
		private int _longTermHddNum;
		private string _onvifCamLogin;
		private string _onvifCamPassword;
		private bool _isArchiveEncryptionEnabled;
		private string _archiveEncryptionPassword;
		private string _modelFeature;
		private int _httpdigestport;
		private int _httpiviport;
		private int _httpiviport1;
		private int _httpiviportauth;
		private int _httpiviportauth1;
		private string _iviusername;
		private DominationApiFeatures _apiFeatures;
		private int _rtspPort;
		private int _disableWebInterface;
		private int _maxframesize;
		private int _maxframesize2;
		private string _redirectServerEndpoint;

		internal TelreRexServerSettings([NotNull] TelreRexServer server)
		{
			// Server is declared NotNull and is used by QueryNetworkStatistics, so a null is
			// rejected here rather than failing later at query time.
			Server = server ?? throw new ArgumentNullException(nameof(server));
		}

		/// <summary>
		/// Запрашивает свежую статистику о скорости входящих и исходящих соединений.
		/// </summary>
		public void QueryNetworkStatistics()
		{
			// Only four counters are refreshed: eth1 and eth2 inbound, and eth0 and eth3 outbound.
			// These are the only speed properties this class exposes; the other directions have no
			// property to receive them.
			QueryNetworkStatisticsInternal(Server);
		}

		/// <summary>
		/// This is static and takes any connection, so the same requests can be issued without a
		/// settings instance. Each request goes out separately and in this order.
		/// </summary>
		internal static void QueryNetworkStatisticsInternal(ConnectionBase connection)
		{
			// The keys carry the "server." prefix, while the properties are declared without it in
			// ServerSetting. Replies are expected to arrive through the usual settings path and to
			// update Eth1InSpeed and the other speed properties asynchronously, not before this
			// method returns.
			connection.SendRequest(new GetCommand("server.eth1inspeed"));
			connection.SendRequest(new GetCommand("server.eth2inspeed"));
			connection.SendRequest(new GetCommand("server.eth0outspeed"));
			connection.SendRequest(new GetCommand("server.eth3outspeed"));
		}

		#endregion
	}
}
