/*
 * Byte codes for binary commands, each set explicitly and running without a gap from DAYSLIST at 0
 * to PLAYER_EXPORT at 30; because the values are explicit, reordering members keeps their codes.
 */
namespace TelreRex {
	internal enum BinaryCommands : byte {
		DAYSLIST = 0,
		DAYLIST = 1,
		FILTER = 2,
		REWIND = 3,
		PLAY = 4,
		MACROS_GET = 5,
		MACROS_SET = 6,
		GET_MACROSLIST = 7,
		GET_EVENTLIST = 8,
		SET_EVENTLIST = 9,
		FILTER2 = 10,
		SET_DETECTOR = 11,
		GET_DETECTOR = 12,
		ACK = 13,
		ZOOMCAM = 14,
		GET_DISKINFO = 15,
		SWITCH_RECORD_SRC = 16,
		PTZ3 = 17,
		ONVIF = 18,
		HDDHOTEXCHANGE = 19,
		GET_CLIENTLIST = 20,
		STORE_MSG = 21,
		UPDATE_FIRMWARE = 22,
		RT_FILTER = 23,
		UPDATE_HASP = 24,
		RAM_PLAY = 25,
		AUDIO_SAVE = 26,
		AUTH_CLIENT = 27,
		REGISTER_UPLINK_SIGNED = 28,
		PLAYER_REPORT = 29,
		PLAYER_EXPORT = 30
	}
}
