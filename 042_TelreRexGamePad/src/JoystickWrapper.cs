/*
 * Wraps one acquired DirectInput joystick and polls it on a background task. It exposes the latest
 * read as vectors and raises Tick, ButtonPressed and ButtonReleased. The constructor acquires the
 * device and starts ListenAsync, which reads the state once per tick period, takes the first
 * successful read as the centre, tracks running maxima for the inaccuracy values, and passes the
 * previous and current states to HandleJoystickState for edge detection. When a read throws, the
 * loop waits five seconds and re-creates the Joystick by its Guid. Dispose cancels the loop and
 * releases the device.
 */
using System.Diagnostics;
using Microsoft.Extensions.Logging;
using TelreRex.Client.SDK.GamePad;
using TelreRex.Logging;
using SharpDX.DirectInput;

namespace TelreRex.GamePad;

internal class JoystickWrapper : IJoystick, IDisposable
{
    /// <summary>
    /// Holds the previous tick's state. Because it starts as an empty JoystickState, a button
    /// already held at the first successful read is reported as pressed.
    /// </summary>
    private JoystickState _lastState = new JoystickState();
    private JoystickState _currentState = new JoystickState();
    /// <summary>
    /// Stays empty until the first successful read in ListenAsync copies the current state into it.
    /// CenterPosition and CenterRotation read from it.
    /// </summary>
    private JoystickState _centerState = new JoystickState();
    private readonly CancellationTokenSource _lifeTimeToken = new CancellationTokenSource();
    /// <summary>
    /// Starts at the default DateTime, so the first debug check in HandleJoystickState passes at
    /// once.
    /// </summary>
    private DateTime _lastDebugTraceTimestamp;
    private static readonly TimeSpan DebugTracePeriod = TimeSpan.FromMilliseconds(100);
    /// <summary>
    /// Maps a logged name such as "X" or "button[3]" to the last value written, so the debug log
    /// prints only values that changed.
    /// </summary>
    private readonly Dictionary<string, int> _values = new Dictionary<string, int>();

    private Joystick Joystick { get; set; }
    private ILogger Logger { get; }
    private ILogger DebugLogger { get; }
    private TimeSpan TickPeriod { get; }
    private IGamePadMarker Marker { get; set; }
    private DirectInput DirectInput { get; }
    /// <summary>
    /// Null only when Joystick is null, and in that case ButtonsCount falls back to 0.
    /// </summary>
    private Capabilities? Capabilities => Joystick?.Capabilities;

    #region Implementation of IJoystick
    /// <summary>
    /// Comes from the Sliders array of the latest read, while ButtonsCount comes from the device
    /// capabilities.
    /// </summary>
    public int SlidersCount => _currentState.Sliders.Length;

    public event EventHandler? Tick;
    public event EventHandler<int>? ButtonPressed;
    public event EventHandler<int>? ButtonReleased;

    /// <summary>
    /// Id and Name read from the current Joystick, so after a reconnect they describe the
    /// re-created device.
    /// </summary>
    public Guid Id => Joystick.Information.InstanceGuid;

    public string Name => Joystick.Information.InstanceName;

    public int ButtonsCount => Capabilities?.ButtonCount ?? 0;
    public IntVector3 AngularAcceleration =>
        new IntVector3
        {
            X = _currentState.AngularAccelerationX,
            Y = _currentState.AngularAccelerationY,
            Z = _currentState.AngularAccelerationZ
        };

    public IntVector3 AngularVelocity =>
        new IntVector3
        {
            X = _currentState.AngularVelocityX,
            Y = _currentState.AngularVelocityY,
            Z = _currentState.AngularVelocityZ
        };

    public IntVector3 Acceleration =>
        new IntVector3
        {
            X = _currentState.AccelerationX,
            Y = _currentState.AccelerationY,
            Z = _currentState.AccelerationZ
        };

    public IntVector3 Rotation =>
        new IntVector3
        {
            X = _currentState.RotationX,
            Y = _currentState.RotationY,
            Z = _currentState.RotationZ
        };

    public IntVector3 Velocity =>
        new IntVector3
        {
            X = _currentState.VelocityX,
            Y = _currentState.VelocityY,
            Z = _currentState.VelocityZ
        };

    public IntVector3 Torque =>
        new IntVector3
        {
            X = _currentState.TorqueX,
            Y = _currentState.TorqueY,
            Z = _currentState.TorqueZ
        };

    public IntVector3 Force =>
        new IntVector3
        {
            X = _currentState.ForceX,
            Y = _currentState.ForceY,
            Z = _currentState.ForceZ
        };

    public IntVector3 Position =>
        new IntVector3
        {
            X = _currentState.X,
            Y = _currentState.Y,
            Z = _currentState.Z
        };

    public IntVector3 CenterPosition =>
        new IntVector3
        {
            X = _centerState.X,
            Y = _centerState.Y,
            Z = _centerState.Z
        };

    public IntVector3 CenterRotation =>
        new IntVector3
        {
            X = _centerState.RotationX,
            Y = _centerState.RotationY,
            Z = _centerState.RotationZ
        };

    /// <summary>
    /// Running maxima, updated through MaxBetween on each successful tick. They start at the
    /// default IntVector3.
    /// </summary>
    private IntVector3 _maxPosition;
    private IntVector3 _maxRotation;

    /// <summary>
    /// Each maximum is divided by this and kept at 1 or more. A maximum X of 65535 gives 65535 / 16
    /// = 4095 by integer division, and a maximum of 10 gives 0, which is raised to 1.
    /// </summary>
    private const int InaccuratePart = 16;
    public IntVector3 InaccuracyPosition =>
        new IntVector3
        {
            X = Math.Max(1, _maxPosition.X / InaccuratePart),
            Y = Math.Max(1, _maxPosition.Y / InaccuratePart),
            Z = Math.Max(1, _maxPosition.Z / InaccuratePart),
        };

    public IntVector3 InaccuracyRotation =>
        new IntVector3
        {
            X = Math.Max(1, _maxRotation.X / InaccuratePart),
            Y = Math.Max(1, _maxRotation.Y / InaccuratePart),
            Z = Math.Max(1, _maxRotation.Z / InaccuratePart),
        };

    public bool UseDifferentZoomAxis { get; set; }
    #endregion

    /// <summary>
    /// Null arguments throw before the device is touched. The Joystick is created and acquired
    /// before the loop starts, so the first read never meets an unset Joystick.
    /// </summary>
    public JoystickWrapper(IGamePadMarker marker, DirectInput directInput, 
        ILogger logger, ILogger debugLogger, TimeSpan tickPeriod)
    {
        Marker = marker ?? throw new ArgumentNullException(nameof(marker));
        DirectInput = directInput ?? throw new ArgumentNullException(nameof(directInput));
        Logger = logger ?? throw new ArgumentNullException(nameof(logger));
        DebugLogger = debugLogger ?? throw new ArgumentNullException(nameof(debugLogger));
        TickPeriod = tickPeriod;
        
        Joystick = CreateJoystick(DirectInput, Marker);

        // The polling task is not awaited and runs until Dispose cancels the token. Passing the
        // same token to Task.Run keeps the task from starting if the token is already cancelled.
        Task.Run(() => ListenAsync(_lifeTimeToken.Token), _lifeTimeToken.Token);
    }

    private static Joystick CreateJoystick(DirectInput directInput, IGamePadMarker marker)
    {
        // BufferSize is set in the object initializer, so it is in place before Acquire is called.
        var joystick = new Joystick(directInput, marker.Id) { Properties = { BufferSize = 128 } };
        joystick.Acquire();
        return joystick;
    }

    public void Dispose()
    {
        // Cancelling first makes the pending delay in ListenAsync throw
        // OperationCanceledException, which ends the loop.
        _lifeTimeToken.Cancel();
        _lifeTimeToken.Dispose();
        
        Joystick.Dispose();
    }

    private void TryReconnect()
    {
        // Id is read from the failed Joystick before it is replaced. When no connected device has
        // that Guid, Marker becomes null and the old Joystick stays, so the loop tries again after
        // its next failed read.
        Marker = FindByDeviceId(Id);
        if (Marker == null) return;

        Joystick = CreateJoystick(DirectInput, Marker);
    }
    
    private IGamePadMarker FindByDeviceId(Guid deviceID)
    {
        // All game-control devices are enumerated on each call. SingleOrDefault returns null when
        // none matches, and it throws when several share the Guid; that exception reaches the
        // outer catch in ListenAsync and is logged.
        return DirectInput.GetDevices(DeviceClass.GameControl, DeviceEnumerationFlags.AllDevices)
            .Select(x => new Marker(x.InstanceGuid,x.InstanceName))
            .SingleOrDefault(marker => marker.Id == deviceID);
    }

    #region Implementation of IJoystick
    public IGamePadMarker GetMarker()
    {
        // Builds a new Marker from the current device, which equals the connecting marker because
        // Marker compares by Id.
        return new Marker(Id, Name);
    }

    public bool IsButtonPressed(int buttonNumber)
    {
        // Reads the state of the most recent tick, not the device, and buttonNumber indexes the
        // Buttons array directly.
        return _currentState.Buttons[buttonNumber];
    }

    public bool IsButtonReleased(int buttonNumber)
    {
        return !_currentState.Buttons[buttonNumber];
    }
    #endregion

    private async Task ListenAsync(CancellationToken cancellationToken)
    {
        // Holds the length of the last completed iteration, measured after its delay, so the next
        // delay covers only the rest of the tick period.
        var previousIterationTime = TimeSpan.Zero;
        // False until a read has succeeded; the first read sets the centre.
        var isCenterSet = false;
        var stopwatch = Stopwatch.StartNew();
        
        while (true)
        {
            try
            {
                // With a 50 ms period and a 12 ms iteration, the loop waits 38 ms. An iteration of
                // 70 ms gives -20 ms, which is clamped to zero because Task.Delay rejects negative
                // spans other than the infinite one.
                var remainingTime = TickPeriod - previousIterationTime;
                if (remainingTime < TimeSpan.Zero) remainingTime = TimeSpan.Zero;
                await Task.Delay(remainingTime, cancellationToken).ConfigureAwait(false);
                
                stopwatch.Restart();
                
                try
                {
                    _currentState = Joystick.GetCurrentState();
                }
                catch (Exception)
                {
                    Logger.Info($"Joystick connection failed. Retrying after {5} seconds...");
                    // The five-second wait uses the cancellation token, so Dispose still ends the
                    // loop during a retry. The continue skips the update of previousIterationTime,
                    // so the old value sets the next delay.
                    await Task.Delay(TimeSpan.FromSeconds(5), cancellationToken).ConfigureAwait(false);
                    TryReconnect();
                    continue;
                }

                // Only the first successful read sets the centre, and reconnects do not reset it.
                if (!isCenterSet)
                {
                    _centerState = _currentState;
                    isCenterSet = true;
                }

                // The maxima are updated before the handlers run, so a Tick handler reading
                // InaccuracyPosition already sees this read.
                _maxPosition = _maxPosition.MaxBetween(Position);
                _maxRotation = _maxRotation.MaxBetween(Rotation);
                
                // Handlers run on the polling task's thread-pool thread, not on the thread that
                // created the wrapper.
                HandleJoystickState(_lastState, _currentState);

                // The state is stored only after handling, so the next tick's edge detection
                // compares against this read.
                _lastState = _currentState;
                
                previousIterationTime = stopwatch.Elapsed;
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown to end the loop. Any other exception is logged, and
                // polling goes on with the next tick.
                throw;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while listen joystick input");
            }
        }
    }

    private void HandleJoystickState(JoystickState oldState, JoystickState newState)
    {
        // Tick fires on every successful read, before any button event.
        Tick?.Invoke(this, EventArgs.Empty);
        
        // Button edges are computed only while ButtonPressed or ButtonReleased has a subscriber.
        if (ButtonPressed is not null || ButtonReleased is not null)
        {
            var oldButtonsState = oldState.Buttons;
            var newButtonsState = newState.Buttons;

            HandleButtonsStates(oldButtonsState, newButtonsState, ButtonsCount);
        }

        var currentTimestamp = DateTime.Now;
        // The flag is the static one shared with GamePadService. The test is strictly greater than
        // 100 ms: with ticks exactly 50 ms apart after a dump at 0, the ticks at 50 and 100 ms are
        // skipped and the one at 150 ms dumps.
        if (GamePadService.DebugGamePadModeStatic && currentTimestamp - _lastDebugTraceTimestamp > DebugTracePeriod)
        {
            LogState(newState, DebugLogger);
            _lastDebugTraceTimestamp = currentTimestamp;
        }
    }
    
    private void HandleButtonsStates(bool[] oldButtonsState, bool[] newButtonsState, int buttonsCount)
    {
        // Only the first ButtonsCount entries, taken from the capabilities, are compared. For one
        // button at most one event fires per tick: button 2 going from true to false raises only
        // ButtonReleased with 2.
        for (var i = 0; i < buttonsCount; i++)
        {
            var isOldPressed = oldButtonsState[i];
            var isNewPressed = newButtonsState[i];
            if (isOldPressed && !isNewPressed)
            {
                ButtonReleased?.Invoke(this, i);
            }

            if (!isOldPressed && isNewPressed)
            {
                ButtonPressed?.Invoke(this, i);
            }
        }
    }

    /// <summary>
    /// Passes every axis, button and slider through the change filters. Each dump therefore prints
    /// only values that differ from the last dumped value, not from the last tick.
    /// </summary>
    private void LogState(JoystickState state, ILogger logger)
    {
        WriteIfChanged(state.AccelerationX, nameof(state.AccelerationX), logger);
        WriteIfChanged(state.AccelerationY, nameof(state.AccelerationY), logger);
        WriteIfChanged(state.AccelerationZ, nameof(state.AccelerationZ), logger);
        WriteIfChanged(state.AngularAccelerationX, nameof(state.AngularAccelerationX), logger);
        WriteIfChanged(state.AngularAccelerationY, nameof(state.AngularAccelerationY), logger);
        WriteIfChanged(state.AngularAccelerationZ, nameof(state.AngularAccelerationZ), logger);
        WriteIfChanged(state.AngularVelocityX, nameof(state.AngularVelocityX), logger);
        WriteIfChanged(state.AngularVelocityY, nameof(state.AngularVelocityY), logger);
        WriteIfChanged(state.AngularVelocityZ, nameof(state.AngularVelocityZ), logger);
        WriteIfChanged(state.ForceX, nameof(state.ForceX), logger);
        WriteIfChanged(state.ForceY, nameof(state.ForceY), logger);
        WriteIfChanged(state.ForceZ, nameof(state.ForceZ), logger);
        WriteIfChanged(state.RotationX, nameof(state.RotationX), logger);
        WriteIfChanged(state.RotationY, nameof(state.RotationY), logger);
        WriteIfChanged(state.RotationZ, nameof(state.RotationZ), logger);
        WriteIfChanged(state.TorqueX, nameof(state.TorqueX), logger);
        WriteIfChanged(state.TorqueY, nameof(state.TorqueY), logger);
        WriteIfChanged(state.TorqueZ, nameof(state.TorqueZ), logger);
        WriteIfChanged(state.X, nameof(state.X), logger);
        WriteIfChanged(state.Y, nameof(state.Y), logger);
        WriteIfChanged(state.Z, nameof(state.Z), logger);
        WriteIfChanged(state.VelocityX, nameof(state.VelocityX), logger);
        WriteIfChanged(state.VelocityY, nameof(state.VelocityY), logger);
        WriteIfChanged(state.VelocityZ, nameof(state.VelocityZ), logger);

        for (int i = 0; i < ButtonsCount; i++)
        {
            WriteIfChangedButton(i, state.Buttons[i], logger);
        }
        
        for (int i = 0; i < SlidersCount; i++)
        {
            WriteIfChanged(state.Sliders[i], $"slider[{i}]", logger);
        }
    }

    private void WriteIfChanged(int value, string name, ILogger logger)
    {
        // A name seen for the first time is always logged. After that only a different value is
        // logged, and the stored value is updated so repeats stay quiet.
        if (!_values.ContainsKey(name) || _values[name] != value)
        {
            logger.Info($"{name}:{value}");
            
            if (!_values.ContainsKey(name))
            {
                _values.Add(name, value);
            }
            else
            {
                _values[name] = value;
            }
        }
    }

    private void WriteIfChangedButton(int number, bool value, ILogger logger)
    {
        var key = $"button[{number}]";
        // Buttons share the dictionary with the axes, stored as 1 or 0 under keys like button[3],
        // and are logged as pressed or released.
        var intValue = value ? 1 : 0;
        var message = value ? "pressed" : "released";
        if (!_values.ContainsKey(key) || _values[key] != intValue)
        {
            logger.Info(key + ":" + message);

            if (!_values.ContainsKey(key))
            {
                _values.Add(key, intValue);
            }
            else
            {
                _values[key] = intValue;
            }
        }
    }
}
