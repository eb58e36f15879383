/*
 * Wraps a channel's pin properties as observable pins. CameraPinBase copies the pin's Caption and
 * State into Name and State at construction and keeps them in step through the pin's
 * PropertyChanged until Dispose. InPin and OutPin differ only in the settings object they create,
 * and OutPin also switches its output through the channel by PinId.
 */
using TelreRex.Configurator.SDK.Models.Channels.Settings;
using TelreRex.UICommon;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Configurator.SDK.Models.Channels
{
	public class InPin : CameraPinBase
	{

		public InPin(TelreRexChannel channel, PinProperties pin, int pinId) : base(channel, pin, pinId) { }

		public override CameraPinSettings CreateSettings()
		{
			return new CameraInPinSettings(Channel, PinId);
		}
	}

	public class OutPin : CameraPinBase
	{
		public OutPin(TelreRexChannel channel, PinProperties pin, int pinId) : base(channel, pin, pinId) { }

		public override CameraPinSettings CreateSettings()
		{
			return new CameraOutPinSettings(Channel, PinId);
		}

		/// <summary>
		/// Only sends the request; State changes when the pin reports a new State, not when this
		/// task completes.
		/// </summary>
		public Task SwichOn(Action<string?>? trace, CancellationToken cancellationToken)
		{
			return Channel.SwitchOutPinAsync(PinId, true, trace, cancellationToken);
		}

		public Task SwichOff(Action<string?>? trace, CancellationToken cancellationToken)
		{
			return Channel.SwitchOutPinAsync(PinId, false, trace, cancellationToken);
		}
	}

	public abstract class CameraPinBase : NotifyObject, IDisposable
	{
		private string? _name;

		public string? Name
		{
			get => _name;
			private set => SetProperty(ref _name, value);
		}

		private bool? _state;

		public bool? State
		{
			get => _state;
			private set => SetProperty(ref _state, value);
		}

		public int PinId { get; }

		public TelreRexChannel Channel { get; }

		private readonly PinProperties _pin;

		/// <summary>
		/// Only pin is null-checked; the initial values are copied before subscribing so Name and
		/// State are set even if the pin never raises a change.
		/// </summary>
		protected CameraPinBase(TelreRexChannel channel, PinProperties pin, int pinId)
		{
			_pin = pin ?? throw new ArgumentNullException(nameof(pin));
			Channel = channel;
			PinId = pinId;

			Name = _pin.Caption;
			State = _pin.State;

			_pin.PropertyChanged += PinOnPropertyChanged;
		}

		/// <summary>
		/// Detaching lets the wrapper be collected while the pin lives on, since the pin's handler
		/// list would otherwise keep it referenced.
		/// </summary>
		public void Dispose()
		{
			_pin.PropertyChanged -= PinOnPropertyChanged;
		}

		private void PinOnPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs args)
		{
			switch (args.PropertyName)
			{
				// nameof yields just the member name, so this matches the "Caption" and "State"
				// notifications raised by the pin.
				case nameof(_pin.Caption):
					Name = _pin.Caption;
					break;
				case nameof(_pin.State):
					State = _pin.State;
					break;
				default:
					return;
			}
		}

		public abstract CameraPinSettings CreateSettings();
	}
}
