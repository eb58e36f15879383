/*
 * PTZ command kinds with Unknown at 0; the others match IPTZ's command_* methods.
 */
namespace TelreRex.PTZ
{
	internal enum PTZCommands
	{
		Unknown,
		Pantilt,
		Zoom,
		Focus,
		Preset,
		AutoPan,
		Home,
		Menu,
		SetHome,
		SetHomeEnabled,
		SetHomeWait,
	}
}
