/*
 * Base for PTZ sessions that control a camera through a text command protocol. The constructor
 * picks a protocol object from the channel's protocol type and PTZ address. That object turns
 * every move, preset, auto-pan and stop request into a command string, and subclasses send it by
 * implementing SendCommand(string). Feature flags build a sample command and count a null or empty
 * result as unsupported. Every Task-returning method finishes synchronously.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using JetBrains.Annotations;
using TelreRex.IPCamsDesc;
using TelreRex.PTZ;
using TelreRex.Utils;
using ProtocolType = TelreRex.PTZ.ProtocolType;

namespace TelreRex.ptz
{
	abstract class AnalogPtzSessionBase : PtzSessionBase
	{
		/// <summary>
		/// Set once in the constructor; CreateProtocolImplementation returns null for the Off and
		/// SrvImp protocols.
		/// </summary>
		private readonly IPTZ _protocolImp;

		protected AnalogPtzSessionBase([NotNull] TelreRexChannel channel, [CanBeNull] PTZBehaviorSettings ptzBehavior, bool isContinues, [CanBeNull] Action<string> trace)
			: base(channel, ptzBehavior, isContinues, trace)
		{
			var address = channel.Ptz.Address;

			if (address == 0)
				throw new ArgumentException("Channel's ptz address doesn't set");

			_protocolImp = CreateProtocolImplementation((ProtocolType)channel.Ptz.Protocol, address);
		}

		/// <summary>
		/// The send is synchronous, so an already completed task is returned; SaveCurrentPosition
		/// differs only in passing store = true.
		/// </summary>
		public Task GoToPosition(int position)
		{
			SendCommand(_protocolImp.command_preset(position, false));
			return TaskExt.CompletedTask;
		}

		public Task SaveCurrentPosition(int position)
		{
			SendCommand(_protocolImp.command_preset(position, true));
			return TaskExt.CompletedTask;
		}

		public override bool IsRemoveCurrentPositionSupported => false;

		/// <summary>
		/// Analog protocols have no command to forget a preset, so nothing is sent.
		/// </summary>
		public Task RemoveCurrentPosition(int position) => TaskExt.CompletedTask;

		/// <summary>
		/// Probes with zoom-in at speed 1; a protocol without a zoom command returns null or an
		/// empty string, which reads as unsupported.
		/// </summary>
		public bool IsZoomSupported => !string.IsNullOrEmpty(_protocolImp.command_zoom(1, 1));

		public bool IsHorizontalPanSupported
		{
			get
			{
				// Direction 4 is the horizontal probe and direction 8 the vertical one; a protocol
				// that returns text for them counts as supporting that axis.
				return !string.IsNullOrEmpty(_protocolImp.command_pantilt(4, 1));
			}
		}

		public bool IsVerticalPanSupported
		{
			get
			{
				return !string.IsNullOrEmpty(_protocolImp.command_pantilt(8, 1));
			}
		}

		public bool IsFocusSupported => !string.IsNullOrEmpty(_protocolImp.command_focus(1, 1));

		public bool IsAutoPanSupported => !string.IsNullOrEmpty(_protocolImp.command_autopan(true));

		public Task AutoPan(bool on)
		{
			SendCommand(_protocolImp.command_autopan(on));
			return TaskExt.CompletedTask;
		}

		public override bool IsPrepositionNamesSupported => false;

		public override Task<IReadOnlyList<PositionPreset>> GetPrepositionsNames()
		{
			return Task.FromResult<IReadOnlyList<PositionPreset>>(Array.Empty<PositionPreset>());
		}

		public Task StartReloadPrepositionsFromCamera()
		{
			return TaskExt.CompletedTask;
		}

		/// <summary>
		/// Sends only non-empty strings, so codes a protocol cannot express are dropped; for
		/// example, PelcoD returns null for home.
		/// </summary>
		protected override void SendCommand(int direction, int speed)
		{
			var cmd = GetCommandString(direction, speed);

			if(!string.IsNullOrEmpty(cmd))
			{
				SendCommand(cmd);
			}
		}

		protected abstract void SendCommand(string cmdString);

		/// <summary>
		/// Codes 1–4 and 6–9 go straight to the protocol's pan-tilt builder; any code outside 1–14
		/// yields an empty string, which is not sent.
		/// </summary>
		private string GetCommandString(int direction, int speed)
		{
			switch (direction)
			{
				case 1:
				case 2:
				case 3:
				case 4:
				case 6:
				case 7:
				case 8:
				case 9:
					return _protocolImp.command_pantilt(direction, speed);

				case 5:       // goto home
					return _protocolImp.command_home();

				case 10:     // focus in
					return _protocolImp.command_focus(1, speed);

				case 11:    // focus out
					return _protocolImp.command_focus(0, speed);

				case 12:           // zoom in
					return _protocolImp.command_zoom(1, speed);

				case 13:          // zoom out
					return _protocolImp.command_zoom(0, speed);

				case 14: // stop pan-tilt movement
					// Stop is a pan-tilt command with speed 0; PelcoD and Panas850 both turn speed
					// 0 into their stop message whatever the direction.
					return _protocolImp.command_pantilt(1, 0);
			}	// switch (direction)

			return string.Empty;
		}

		/// <summary>
		/// Unlisted enum values throw ArgumentOutOfRangeException, while Off and SrvImp return null
		/// without error.
		/// </summary>
		private static IPTZ CreateProtocolImplementation(ProtocolType ptzProtocol, int address)
		{
			switch (ptzProtocol)
			{
				case ProtocolType.Off:
					return null;

				case ProtocolType.PelcoD:
					return new PelcoD(address);

				case ProtocolType.Panasonic_850:
					return new Panas850(address);

				case ProtocolType.DTRX:
					return new DTRX(address);

				case ProtocolType.CNB800:
					return new CNB800(address);

				case ProtocolType.LILIN:
					return new LILIN(address);

				case ProtocolType.Fastrax:
					return new Fastrax(address);

				case ProtocolType.Everfocus:
					return new Everfocus(address);

				case ProtocolType.SrvImp:
					return null;
			}

			throw new ArgumentOutOfRangeException(nameof(ptzProtocol), ptzProtocol, null);
		}
	}
}
