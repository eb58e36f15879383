/*
 * Camera event codes, from Alarm (0) to Analitics (3).
 */
namespace TelreRex.Settings.Automation
{
	public enum CameraEventType
	{
		Alarm = 0x00,
		SignalLost = 0x01,
		SignalResstore = 0x02,
		Analitics = 0x03,
	}
}
