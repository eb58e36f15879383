namespace TelreRex {
	/// <summary>
	/// Byte values for string commands. Existing names must keep their numbers, and new commands go
	/// after 40.
	/// </summary>
	internal enum StringCommands : byte {
		GET = 0,
		SET = 1,
		TEMPSET = 2,
		UNSET = 3,
		MULTISET = 4,
		DELETE = 5,
		CREATE = 6,
		LOGIN = 7,
		EXIT = 8,
		HALT = 9,
		GETIMAGE = 10,
		SUBSCRIBE = 11,
		UNSUBSCRIBE = 12,
		PTZ = 13,
		HELLO = 14,
		NETIPCFG = 15,
		SAVECONFIGURATION = 16,
		READCONFIGURATION = 17,
		REMEMBER_VAR = 18,
		RESTORE_VAR = 19,
		SLEEP = 20,
		RAISE_EVENT = 21,
		VERS_SWITCH = 22,
		ADAM_SWITCH = 23,
		TIMECFG = 24,
		PTZ2 = 25,
		FLUSH_STORAGE = 26,
		RAISE_CAMALARM = 27,
		KEYFRAME_ACK = 28,
		RECORDS_COPY = 29,
		RECORDS_REMOVE = 30,
		RECORDS_MOUNT = 31,
		AV = 32,
		IPPTZ = 33,
		REQUEST_CONNECTION = 34,
		REGISTER_UPLINK = 35,
		LOGIN2 = 36,
		ONVIFPTZPRESETS = 37,
		ONVIFSETUP = 38,
		GETJSON = 39,
		TOKENLOGIN = 40
	}
}
