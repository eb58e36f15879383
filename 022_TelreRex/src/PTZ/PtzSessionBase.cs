/*
 * Turns held buttons into timer-driven, speed-ramped commands and joystick vectors into single
 * direction and speed pairs, all sent through the derived class's SendCommand. The first PanTilt,
 * Zoom or Focus call for an axis starts that axis's timer. Each tick, under the shared lock, sends
 * the current command at a speed that GetSpeed picks from a table. Stop and Dispose go through
 * Clear, which disposes every timer and resets all command, step and last-string state. Errors
 * raised on timer ticks are stored and rethrown by the next button call.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using TelreRex.IPCamsDesc;
using TelreRex.Utils;

#endregion

namespace TelreRex.ptz {
	internal abstract class PtzSessionBase {
		protected readonly TelreRexChannel Channel;
		protected readonly bool IsContinues;

		protected readonly Action<string> Trace;

		/// <summary>
		/// Continuous mode ticks every 1000 ms. Repeats recompute the step from the user preference
		/// with a floor of 2 instead of climbing.
		/// </summary>
		private static readonly PTZBehaviorSettings ContinuesDefaults = new PTZBehaviorSettings {
			PanTiltSpeeds = new[] {0, 4, 8, 16, 32, 64, 100},
			PanTiltIncrementInterval = 1000,
			ZoomSpeeds = new[] {0, 4, 8, 16, 32, 64, 100},
			ZoomIncrementInterval = 1000,
			FocusSpeeds = new[] {0, 4, 8, 16, 32, 64, 100},
			FocusIncrementInterval = 1000
		};

		/// <summary>
		/// Repeated mode ticks every 250 ms and climbs one index per repeat. At default preferences
		/// the speed doubles every four ticks (one second), going from 2 at index 1 to 100 at index
		/// 25 after six seconds.
		/// </summary>
		private static readonly PTZBehaviorSettings RepeatedDefaults = new PTZBehaviorSettings {
			PanTiltSpeeds = new[] {
				0, 2, 2, 2, 2,
				4, 4, 4, 4,
				8, 8, 8, 8,
				16, 16, 16, 16,
				32, 32, 32, 32,
				64, 64, 64, 64,
				100
			},
			PanTiltIncrementInterval = 250,
			ZoomSpeeds = new[] {
				0, 2, 2, 2, 2,
				4, 4, 4, 4,
				8, 8, 8, 8,
				16, 16, 16, 16,
				32, 32, 32, 32,
				64, 64, 64, 64,
				100
			},
			ZoomIncrementInterval = 250,
			FocusSpeeds = new[] {
				0, 2, 2, 2, 2,
				4, 4, 4, 4,
				8, 8, 8, 8,
				16, 16, 16, 16,
				32, 32, 32, 32,
				64, 64, 64, 64,
				100
			},
			FocusIncrementInterval = 250
		};

		/// <summary>
		/// A null ptzBehavior is allowed; intervals and speed tables then come from Defaults,
		/// chosen by isContinues.
		/// </summary>
		protected PtzSessionBase([NotNull] TelreRexChannel channel, [CanBeNull] PTZBehaviorSettings ptzBehavior,
			bool isContinues, Action<string> trace) {
			Channel = channel ?? throw new ArgumentNullException(nameof(channel));
			_ptzBehavior = ptzBehavior;
			IsContinues = isContinues;
			Trace = trace;
		}

		/// <summary>
		/// Only stops timers and resets state; no stop command is sent to the camera.
		/// </summary>
		public virtual void Dispose() {
			Clear();
		}

		public abstract bool IsRemoveCurrentPositionSupported { get; }
		public abstract bool IsPrepositionNamesSupported { get; }
		public abstract Task<IReadOnlyList<PositionPreset>> GetPrepositionsNames();

		protected abstract void SendCommand(int direction, int speed);

		/// <summary>
		/// Joystick path: one command is sent at once, bypassing the timers and speed tables. A
		/// vector shorter than 0.005, which rounds to speed 0, or one with no matching direction
		/// becomes Stop.
		/// </summary>
		public Task PanTiltAsync(float x, float y) {
			CalculateDirectionAndSpeed(x, y, out var direction, out var speed);
			if (speed < 1 || direction < 1)
				Stop();
			else
				SendCommand(direction, speed);

			return TaskExt.CompletedTask;
		}

		public Task Left() => PanTilt(PanTiltCommands.Left);

		public Task Right() => PanTilt(PanTiltCommands.Right);

		public Task Up() => PanTilt(PanTiltCommands.Up);

		public Task Down() => PanTilt(PanTiltCommands.Down);

		public Task UpLeft() => PanTilt(PanTiltCommands.UpLeft);

		public Task UpRight() => PanTilt(PanTiltCommands.UpRight);

		public Task DownLeft() => PanTilt(PanTiltCommands.DownLeft);

		public Task DownRight() => PanTilt(PanTiltCommands.DownRight);

		public Task ZoomIn() => Zoom(ZoomCommands.ZoomIn);

		public Task ZoomOut() => Zoom(ZoomCommands.ZoomOut);

		public Task FocusIn() => Focus(FocusCommands.FocusIn);

		public Task FocusOut() => Focus(FocusCommands.FocusOut);

		/// <summary>
		/// Clear runs first so no tick can resend movement after the stop. It also empties
		/// PrevCommand, so a continuous-mode duplicate check cannot drop the stop.
		/// </summary>
		public Task Stop() {
			Clear();
			SendCommand((int) SwitchActions.None, 0);
			return TaskExt.CompletedTask;
		}

		public void Apply(PTZUserPreferences preferences) {
			_userPreferences = preferences;
		}

		/// <summary>
		/// Resetting the previous commands makes the next press count as new in GetSpeed, so the
		/// ramp restarts at its starting step.
		/// </summary>
		private void Clear() {
			lock (_syncRoot) {
				if (_panTiltTimer != null) {
					_panTiltTimer.Dispose();
					_panTiltTimer = null;
				}

				if (_zoomTimer != null) {
					_zoomTimer.Dispose();
					_zoomTimer = null;
				}

				if (_focusTimer != null) {
					_focusTimer.Dispose();
					_focusTimer = null;
				}

				_currentPanTiltCommand = _prevPanTiltCommand = default(PanTiltCommands);
				_currentZoomCommand = _prevZoomCommand = default(ZoomCommands);
				_currentFocusCommand = _prevFocusCommand = default(FocusCommands);

				_panTiltStep = _zoomStep = _focusStep = default;

				PrevCommand = string.Empty;
			}
		}

		/// <summary>
		/// Rethrows a stored tick error once, then swaps the command. A running timer keeps its
		/// schedule and picks up the new command on its next tick; a new timer fires at once
		/// because its dueTime is 0.
		/// </summary>
		private Task PanTilt(PanTiltCommands cmd) {
			var ex = Interlocked.Exchange(ref _prevError, null);
			if (ex != null) throw ex;

			lock (_syncRoot) {
				_currentPanTiltCommand = cmd;

				// The callback takes the lock and rechecks the field, so a tick already queued
				// when Clear disposed the timer does nothing.
				if (_panTiltTimer == null)
					_panTiltTimer = new Timer(
						s => { lock (_syncRoot) if (_panTiltTimer != null) PanTiltTimerCallback(s); },
						null, 0,
						_ptzBehavior?.PanTiltIncrementInterval
						?? Defaults.PanTiltIncrementInterval.Value
					);
			}

			return TaskExt.CompletedTask;
		}

		private Task Zoom(ZoomCommands cmd) {
			var ex = Interlocked.Exchange(ref _prevError, null);
			if (ex != null) throw ex;

			lock (_syncRoot) {
				_currentZoomCommand = cmd;

				if (_zoomTimer == null)
					_zoomTimer = new Timer(
						s => { lock (_syncRoot) if (_zoomTimer != null) ZoomTimerCallback(s); },
						null, 0,
						_ptzBehavior?.ZoomIncrementInterval
						?? Defaults.ZoomIncrementInterval.Value
					);
			}

			return TaskExt.CompletedTask;
		}

		private Task Focus(FocusCommands cmd) {
			var ex = Interlocked.Exchange(ref _prevError, null);
			if (ex != null) throw ex;

			lock (_syncRoot) {
				_currentFocusCommand = cmd;

				if (_focusTimer == null)
					_focusTimer = new Timer(
						s => { lock (_syncRoot) if (_focusTimer != null) FocusTimerCallback(s); },
						null, 0,
						_ptzBehavior?.FocusIncrementInterval
						?? Defaults.FocusIncrementInterval.Value
					);
			}

			return TaskExt.CompletedTask;
		}

		/// <summary>
		/// A command with no matching case sends nothing. Exceptions are kept in _prevError, so
		/// they reach the caller on the next button call instead of escaping on a timer thread.
		/// </summary>
		private void PanTiltTimerCallback(object a) {
			try {
				switch (_currentPanTiltCommand) {
					case PanTiltCommands.Left:
						SendCommand((int) SwitchActions.Left,
							GetPanTiltSpeed(_currentPanTiltCommand));
						break;
					case PanTiltCommands.Right:
						SendCommand((int) SwitchActions.Right,
							GetPanTiltSpeed(_currentPanTiltCommand));
						break;
					case PanTiltCommands.Up:
						SendCommand((int) SwitchActions.Up,
							GetPanTiltSpeed(_currentPanTiltCommand));
						break;
					case PanTiltCommands.Down:
						SendCommand((int) SwitchActions.Down,
							GetPanTiltSpeed(_currentPanTiltCommand));
						break;
					case PanTiltCommands.UpLeft:
						SendCommand((int) SwitchActions.LeftUp,
							GetPanTiltSpeed(_currentPanTiltCommand));
						break;
					case PanTiltCommands.UpRight:
						SendCommand((int) SwitchActions.RightUp,
							GetPanTiltSpeed(_currentPanTiltCommand));
						break;
					case PanTiltCommands.DownLeft:
						SendCommand((int) SwitchActions.LeftDown,
							GetPanTiltSpeed(_currentPanTiltCommand));
						break;
					case PanTiltCommands.DownRight:
						SendCommand((int) SwitchActions.RightDown,
							GetPanTiltSpeed(_currentPanTiltCommand));
						break;
				}

				_prevPanTiltCommand = _currentPanTiltCommand;
			} catch (Exception ex) {
				Interlocked.Exchange(ref _prevError, ex);
			}
		}

		private void ZoomTimerCallback(object a) {
			try {
				switch (_currentZoomCommand) {
					case ZoomCommands.ZoomIn:
						SendCommand((int) SwitchActions.ZoomIn,
							GetZoomSpeed(_currentZoomCommand));
						break;
					case ZoomCommands.ZoomOut:
						SendCommand((int) SwitchActions.ZoomOut,
							GetZoomSpeed(_currentZoomCommand));
						break;
				}

				_prevZoomCommand = _currentZoomCommand;
			} catch (Exception ex) {
				Interlocked.Exchange(ref _prevError, ex);
			}
		}

		private void FocusTimerCallback(object a) {
			try {
				switch (_currentFocusCommand) {
					case FocusCommands.FocusIn:
						SendCommand((int) SwitchActions.FocusIn,
							GetFocusSpeed(_currentFocusCommand));
						break;
					case FocusCommands.FocusOut:
						SendCommand((int)SwitchActions.FocusOut,
							GetFocusSpeed(_currentFocusCommand));
						break;
				}

				_prevFocusCommand = _currentFocusCommand;
			} catch (Exception ex) {
				Interlocked.Exchange(ref _prevError, ex);
			}
		}

		private int GetPanTiltSpeed(PanTiltCommands cmd) => GetSpeed(cmd, ref _prevPanTiltCommand,
			s => s?.PanTiltSpeeds, ref _panTiltStep, _userPreferences.PanTiltSpeed);

		private int GetZoomSpeed(ZoomCommands cmd) => GetSpeed(cmd, ref _prevZoomCommand, s => s?.ZoomSpeeds,
			ref _zoomStep, _userPreferences.ZoomSpeed);

		/// <summary>
		/// Focus always starts from 1 percent, ignoring user preferences.
		/// </summary>
		private int GetFocusSpeed(FocusCommands cmd) => GetSpeed(cmd,
			ref _prevFocusCommand, s => s?.FocusSpeeds, ref _focusStep, 1);

		/// <summary>
		/// A new command sets step to the table length times the percentage, truncated and at least
		/// 1. A repeat adds 1, or in continuous mode is recalculated with a floor of 2. Example
		/// with the 26-entry repeated defaults and 1 percent: 26 × 0.01 = 0.26, truncated to 0, so
		/// step 1 gives speed 2; the fifth repeat reaches step 6, speed 4.
		/// </summary>
		private int GetSpeed<T>(T cmd, ref T prevCommand, Func<PTZBehaviorSettings, int[]> getSpeeds, ref int step,
			int startSpeedPercents) {
			var speeds = getSpeeds(_ptzBehavior);

			// Рассчитывает начальную скорость на основе предпочтений пользователя.
			int CalcStep(int minimum) {
				var calcedStep = (int) (speeds.Length * (startSpeedPercents / 100f));
				return Math.Max(minimum, calcedStep);
			}

			if (speeds == null || speeds.Length == 0)
				speeds = getSpeeds(Defaults);

			// A one-entry table cannot ramp, so the second default entry is used instead: 4 in
			// continuous mode, 2 otherwise.
			if (speeds.Length < 2)
				return getSpeeds(Defaults)[1];

			// выявляем новую команду
			if (!prevCommand.Equals(cmd)) {
				prevCommand = cmd;
				step = CalcStep(1);
			} else if (IsContinues)
				step = CalcStep(2);
			else
				// накручиваем скорость на случай, если команда повторно посылается
				step++;

			// Example: 100 percent on the 7-entry continuous table makes CalcStep return 7, which
			// is capped here to 6, giving speed 100.
			if (step >= speeds.Length)
				step = speeds.Length - 1;

			return speeds[step];
		}

		private PTZBehaviorSettings Defaults => IsContinues ? ContinuesDefaults : RepeatedDefaults;

		/// <summary>
		/// Speed is the vector length as a percentage capped at 100: (0.3, 0.4) has length 0.5 and
		/// gives 50. The angle is atan2(y, x) in degrees, so positive y maps to Down; (0.3, 0.4) is
		/// about 53.1° and falls in RightDown. Angles below -157.5 are shifted up by 360, so the
		/// whole left-pointing range lands in the single Left row from 157.5 to 202.5.
		/// </summary>
		internal static void CalculateDirectionAndSpeed(float x, float y, out int direction, out int speed) {
			var magnitude = Math.Sqrt(x * x + y * y);
			speed = Math.Min((int) Math.Round(magnitude * 100), 100);
			direction = -1;

			double angle = Atan2(x, y);
			angle *= 180 / Math.PI;
			if (angle < -157.5) angle += 360;

			// Rows share boundary angles and the first match wins, so exactly 22.5° is Right.
			foreach (var desc in AngleToDirectionTable)
				if (angle >= desc.MinAngle && angle <= desc.MaxAngle) {
					direction = desc.Direction;
					return;
				}
		}

		/// <summary>
		/// Near-zero components become +0.0001, so (0, 0) yields 45°; PanTiltAsync still stops on
		/// it because the speed is 0.
		/// </summary>
		private static double Atan2(float x, float y) {
			if (Math.Abs(x) < 0.0001f) x = 0.0001f;
			if (Math.Abs(y) < 0.0001f) y = 0.0001f;

			return Math.Atan2(y, x);
		}

		/// <summary>
		/// Guards the timers and every command and step field; timer ticks run while holding it.
		/// </summary>
		private readonly object _syncRoot = new object();

		private readonly PTZBehaviorSettings _ptzBehavior;
		private Timer _panTiltTimer;
		private PanTiltCommands _currentPanTiltCommand;
		private PanTiltCommands _prevPanTiltCommand;
		private int _panTiltStep;

		private Timer _zoomTimer;
		private ZoomCommands _currentZoomCommand;
		private ZoomCommands _prevZoomCommand;
		private int _zoomStep;

		private Timer _focusTimer;
		private FocusCommands _currentFocusCommand;
		private FocusCommands _prevFocusCommand;
		private int _focusStep;

		/// <summary>
		/// Shared by all three axes and taken with Interlocked.Exchange, so each stored error is
		/// thrown only once.
		/// </summary>
		private Exception _prevError;

		/// <summary>
		/// Last command string sent, which derived classes compare against to skip duplicates;
		/// Clear empties it.
		/// </summary>
		protected string PrevCommand = string.Empty;

		private PTZUserPreferences _userPreferences = PTZUserPreferences.Default;

		private readonly struct DirectionDescription {
			public DirectionDescription(float minAngle, float maxAngle, int direction) {
				MinAngle = minAngle;
				MaxAngle = maxAngle;
				Direction = direction;
			}

			public readonly float MinAngle;

			public readonly float MaxAngle;

			public readonly int Direction;
		}

		private static readonly DirectionDescription[] AngleToDirectionTable = {
			new DirectionDescription(-22.5f, 22.5f, (int) SwitchActions.Right),
			new DirectionDescription(22.5f, 67.5f, (int) SwitchActions.RightDown),
			new DirectionDescription(67.5f, 112.5f, (int) SwitchActions.Down),
			new DirectionDescription(112.5f, 157.5f, (int) SwitchActions.LeftDown),
			new DirectionDescription(157.5f, 202.5f, (int) SwitchActions.Left),
			new DirectionDescription(-157.5f, -112.5f, (int) SwitchActions.LeftUp),
			new DirectionDescription(-112.5f, -67.5f, (int) SwitchActions.Up),
			new DirectionDescription(-67.5f, -22.5f, (int) SwitchActions.RightUp)
		};
	}
}
