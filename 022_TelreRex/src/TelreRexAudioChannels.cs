using TelreRex.Settings;
using TelreRex.Utils;

using System.Collections;
using System.Collections.Generic;

namespace TelreRex;

/// <summary>
/// Count is always 128, whatever InputsCount says. Enumeration also visits all 128 slots, including
/// inputs that are not in use.
/// </summary>
public class TelreRexAudioChannels : NotifyObject, IReadOnlyList<AudioInputProperties>
{
    internal TelreRexAudioChannels(TelreRexServer server)
    {
        // Every slot is filled up front, so the indexer and the enumerator never return null. Each
        // input receives its zero-based index as ChannelID.
        Inputs = new AudioInputProperties[128];
        for (int i = 0; i < Inputs.Length; i++)
            Inputs[i] = new AudioInputProperties(server, i);
    }

    [ServerSetting(@"input")]
    AudioInputProperties[] Inputs { get; }

    private int _inputs;

    /// <summary>
    /// Количество видео-каналов, с которых может быть записан аудиоопток.
    /// Единственный способ отключить встроенный микрофон камеры.
    /// </summary>
    [ServerSetting("inputs")]
    public int InputsCount
    {
        get => _inputs; private set => SetProperty(ref _inputs, value);
    }

    private int _devices;

    /// <summary>
    /// В этом поле записано количество устройств с разными параметрами. Значениями по умолчанию являются определенные параметры USB-камер, которые нельзя изменить вручную.
    /// </summary>
    [ServerSetting("devices")]
    public int Devices
    {
        get => _devices; private set => SetProperty(ref _devices, value);
    }

    /// <summary>
    /// Возвращает итератор для данной коллекции.
    /// </summary>
    public IEnumerator<AudioInputProperties> GetEnumerator()
    {
        // The cast selects the generic enumerator. An array's own GetEnumerator is non-generic.
        return ((IEnumerable<AudioInputProperties>)Inputs).GetEnumerator();
    }

    /// <inheritdoc />
    IEnumerator IEnumerable.GetEnumerator()
    {
        return Inputs.GetEnumerator();
    }

    /// <inheritdoc />
    public int Count => Inputs.Length;

    /// <inheritdoc />
    public AudioInputProperties this[int index] => Inputs[index];
}
