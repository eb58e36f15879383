/*
 * Presents one stable IJoystick and hot-key input source whose target is whichever joystick the
 * gamepad service has selected. When none is selected, it falls back to an EmptyJoystick that does
 * nothing. Consumers hold this wrapper, and GamePadService_PropertyChanged moves the button and
 * tick subscriptions from the old joystick to the new one. Every IJoystick member reads through to
 * the current joystick. Button events are raised again twice: once as raw numbers and once as
 * hot-key names for the hot-keys manager.
 */
using System;

using Microsoft.Extensions.Logging;

using TelreRex.Client.Helpers;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.GamePad;
using TelreRex.Logging;

using System.ComponentModel;

namespace TelreRex.Client.GamePad;

internal class JoystickWrapper : IJoystick, IHotKeysInputProvider
{
	#region Virtual empty joystick

	/// <summary>
	/// Null-object joystick: its vectors and counts keep their defaults, Id and Name are never
	/// assigned, buttons report neither pressed nor released, and it acts as its own marker.
	/// </summary>
	private class EmptyJoystick : IJoystick, IGamePadMarker
	{
		/// <inheritdoc />
		public void OnTick()
		{
			Tick?.Invoke(this, EventArgs.Empty);
		}

		/// <inheritdoc />
		public Guid Id { get; }

		/// <inheritdoc />
		public string Name { get; }

		/// <inheritdoc />
		public int ButtonsCount { get; }

		/// <inheritdoc />
		public int SlidersCount { get; }

		/// <inheritdoc />
		public event EventHandler Tick;

		/// <inheritdoc />
		public event EventHandler<int> ButtonPressed;

		/// <inheritdoc />
		public event EventHandler<int> ButtonReleased;

		/// <inheritdoc />
		public bool IsButtonPressed(int buttonNumber)
		{
			return false;
		}

		/// <inheritdoc />
		public bool IsButtonReleased(int buttonNumber)
		{
			return false;
		}

		/// <inheritdoc />
		public IGamePadMarker GetMarker()
		{
			return this;
		}

		/// <inheritdoc />
		public IntVector3 AngularAcceleration { get; }

		/// <inheritdoc />
		public IntVector3 AngularVelocity { get; }

		/// <inheritdoc />
		public IntVector3 Acceleration { get; }

		/// <inheritdoc />
		public IntVector3 Rotation { get; }

		/// <inheritdoc />
		public IntVector3 Velocity { get; }

		/// <inheritdoc />
		public IntVector3 Torque { get; }

		/// <inheritdoc />
		public IntVector3 Force { get; }

		/// <inheritdoc />
		public IntVector3 Position { get; }

		/// <inheritdoc />
		public IntVector3 CenterPosition { get; }

		/// <inheritdoc />
		public IntVector3 CenterRotation { get; }

		/// <inheritdoc />
		public IntVector3 InaccuracyPosition { get; }

		/// <inheritdoc />
		public IntVector3 InaccuracyRotation { get; }

		/// <inheritdoc />
		public bool UseDifferentZoomAxis { get; set; }

		protected void OnButtonPressed(int button)
		{
			ButtonPressed?.Invoke(this, button);
		}

		protected void OnButtonReleased(int button)
		{
			ButtonReleased?.Invoke(this, button);
		}

		/// <inheritdoc />
		public bool Equals(IGamePadMarker other)
		{
			// Markers compare by Id alone, which matches GetHashCode.
			return other != null && Id == other.Id;
		}

		public override int GetHashCode() => Id.GetHashCode();

		/// <inheritdoc />
		public void Dispose()
		{
		}
	}

	#endregion

	#region Fields

	private IJoystick _currentJoystick;

	#endregion

	#region Constructors

	public JoystickWrapper(IGamePadService gamePadService, ILoggerFactory loggerFactory)
	{
		if (loggerFactory == null)
			throw new ArgumentNullException(nameof(loggerFactory));
		GamePadService = gamePadService ?? throw new ArgumentNullException(nameof(gamePadService));
		Logger = loggerFactory.CreateLogger("GamePad");
		// With no joystick selected, the wrapper starts on an EmptyJoystick and subscribes to it,
		// so consumers can attach handlers before any device connects.
		_currentJoystick = GamePadService.SelectedJoystick ?? new EmptyJoystick();
		SubscribeToNewJoystick(null, _currentJoystick);

		GamePadService.PropertyChanged += GamePadService_PropertyChanged;
	}

	#endregion

	#region Properties

	private IGamePadService GamePadService { get; }
	private ILogger Logger { get; }

	#endregion

	#region Joystick events handling

	public event EventHandler<string> HotKeyPressed;
	public event EventHandler<string> HotKeyReleased;

	private void GamePadService_PropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		if (e.PropertyName == nameof(IGamePadService.SelectedJoystick))
		{
			var joystick = GamePadService.SelectedJoystick;
			// Subscriptions are moved before _currentJoystick is replaced, because the old
			// reference is needed to unsubscribe.
			SubscribeToNewJoystick(_currentJoystick, joystick);
			_currentJoystick = joystick ?? new EmptyJoystick();
			var joystickName = $"{_currentJoystick.Name} [{_currentJoystick.Id}]";
			Logger.Info("Current joystick changed to " + joystickName);
		}
	}

	private void SubscribeToNewJoystick(IJoystick oldJoystick, IJoystick newJoystick)
	{
		if (oldJoystick != null)
		{
			oldJoystick.ButtonPressed -= Joystick_ButtonPressed;
			oldJoystick.ButtonReleased -= Joystick_ButtonReleased;
			oldJoystick.Tick -= Joystick_Tick;
		}

		if (newJoystick != null)
		{
			newJoystick.ButtonPressed += Joystick_ButtonPressed;
			newJoystick.ButtonReleased += Joystick_ButtonReleased;
			newJoystick.Tick += Joystick_Tick;
		}
	}

	private void Joystick_Tick(object sender, EventArgs e)
	{
		// Passes on the original sender rather than the wrapper, so handlers can tell which
		// joystick produced the tick.
		Tick?.Invoke(sender, e);
	}

	private void Joystick_ButtonReleased(object sender, int buttonNumber)
	{
		// The raw button event goes first, then the named hot key; hot-key events use the wrapper
		// as sender. For example, releasing button 3 raises ButtonReleased with 3, then
		// HotKeyReleased with the name the converter builds for 3.
		ButtonReleased?.Invoke(sender, buttonNumber);
		var hotKey = HotKeyCommandsConverter.GetJoystickButtonName(buttonNumber);
		HotKeyReleased?.Invoke(this, hotKey);
	}

	private void Joystick_ButtonPressed(object sender, int buttonNumber)
	{
		ButtonPressed?.Invoke(sender, buttonNumber);
		var hotKey = HotKeyCommandsConverter.GetJoystickButtonName(buttonNumber);
		HotKeyPressed?.Invoke(this, hotKey);
	}

	#endregion

	#region IJoystick implementation

	/// <summary>
	/// Explicit implementations keep these members off the wrapper's public surface. Each one reads
	/// the current joystick at call time, so values follow the selection as soon as it changes.
	/// </summary>
	Guid IJoystick.Id => _currentJoystick.Id;
	string IJoystick.Name => _currentJoystick.Name;
	int IJoystick.ButtonsCount => _currentJoystick.ButtonsCount;
	int IJoystick.SlidersCount => _currentJoystick.SlidersCount;

	bool IJoystick.IsButtonPressed(int buttonNumber) => _currentJoystick.IsButtonPressed(buttonNumber);

	bool IJoystick.IsButtonReleased(int buttonNumber) => _currentJoystick.IsButtonReleased(buttonNumber);

	IGamePadMarker IJoystick.GetMarker() => _currentJoystick.GetMarker();
	IntVector3 IJoystick.AngularAcceleration => _currentJoystick.AngularAcceleration;
	IntVector3 IJoystick.AngularVelocity => _currentJoystick.AngularVelocity;
	IntVector3 IJoystick.Acceleration => _currentJoystick.Acceleration;
	IntVector3 IJoystick.Rotation => _currentJoystick.Rotation;
	IntVector3 IJoystick.Velocity => _currentJoystick.Velocity;
	IntVector3 IJoystick.Torque => _currentJoystick.Torque;
	IntVector3 IJoystick.Force => _currentJoystick.Force;
	IntVector3 IJoystick.Position => _currentJoystick.Position;
	IntVector3 IJoystick.CenterPosition => _currentJoystick.CenterPosition;
	IntVector3 IJoystick.CenterRotation => _currentJoystick.CenterRotation;
	IntVector3 IJoystick.InaccuracyPosition => _currentJoystick.InaccuracyPosition;
	IntVector3 IJoystick.InaccuracyRotation => _currentJoystick.InaccuracyRotation;

	/// <summary>
	/// Applies only to the current joystick. After a switch, the value comes from the newly
	/// selected joystick, which GamePadService sets when it connects.
	/// </summary>
	public bool UseDifferentZoomAxis
	{
		get => _currentJoystick.UseDifferentZoomAxis;
		set => _currentJoystick.UseDifferentZoomAxis = value;
	}

	public event EventHandler Tick;

	public event EventHandler<int> ButtonPressed;

	public event EventHandler<int> ButtonReleased;

	/// <summary>
	/// Empty because the wrapper owns none of the joysticks it forwards to; GamePadService disposes
	/// both replaced and current joysticks.
	/// </summary>
	void IDisposable.Dispose()
	{
	}

	#endregion
}
