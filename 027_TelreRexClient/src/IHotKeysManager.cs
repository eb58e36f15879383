namespace TelreRex.Client;

/// <summary>
/// The hot keys' commands together with the inputs that press them (the keyboard settings, the
/// key imitator command, the joystick): a provider's presses raise the bindings of its keys.
/// </summary>
public interface IHotKeysManager : IHotKeysCommandsProvider
{
    void AddProvider(IHotKeysInputProvider hotKeysInputProvider);

    void RemoveProvider(IHotKeysInputProvider hotKeysInputProvider);
}
