/*
 * Immutable pin settings for digital inputs and relays, with the token and idle state held in the
 * abstract base. Each concrete config starts with SupportedOptions that list only its own current
 * values. The internal setter lets code in the same assembly replace those options with a wider
 * set.
 */
using System.Collections.Generic;

namespace TelreRex.Settings.Onvif;

public abstract class PinConfig
{
    public string Token { get; }

    public IdleState IdleState { get; }

    protected PinConfig(string token, IdleState idleState)
    {
        Token = token;
        IdleState = idleState;
    }
}

public class DigitalInputConfig : PinConfig
{
    public DigitalInputConfigOptions SupportedOptions { get; internal set; }

    public DigitalInputConfig(string token, IdleState idleState) : base(token, idleState)
    {
        // By default the options offer only the configured idle state.
        SupportedOptions = new DigitalInputConfigOptions(new []{idleState});
    }
}

public class DigitalInputConfigOptions
{
    public IReadOnlyList<IdleState> SupportedIdleStates { get; }

    /// <summary>
    /// Keeps the given list reference as is.
    /// </summary>
    public DigitalInputConfigOptions(IReadOnlyList<IdleState> idleStates)
    {
        SupportedIdleStates = idleStates;
    }
}

public class RelayConfig : PinConfig
{
    public RelayMode Mode { get; }

    public int DelaySeconds { get; }

    public RelayConfigOptions SupportedOptions { get; internal set; }

    public RelayConfig(string token, IdleState idleState, RelayMode mode, int delaySeconds) : base(token, idleState)
    {
        Mode = mode;
        DelaySeconds = delaySeconds;

        // The default options are one-element lists: a mode M and a delay of 5 give Modes [M] and
        // DelayIntervalsSec [5].
        SupportedOptions = new RelayConfigOptions(new []{mode}, new []{delaySeconds});
    }
}

public class RelayConfigOptions
{
    public IReadOnlyList<RelayMode> Modes { get; }
        
    public IReadOnlyList<int> DelayIntervalsSec { get; }

    public RelayConfigOptions(IReadOnlyList<RelayMode> modes, IReadOnlyList<int> delayIntervalsSec)
    {
        Modes = modes;
        DelayIntervalsSec = delayIntervalsSec;
    }
}
