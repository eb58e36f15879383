using NAudio.CoreAudioApi;

namespace TelreRex.Client.Models;

/// <summary>
/// Watches the capture devices of this computer (Windows' device notifications) and says when
/// their number may have changed.
/// </summary>
internal sealed class AudioDeviceNotification : IDisposable
{
    private readonly MMDeviceEnumerator _enumerator = new();
    private readonly MMDeviceNotificationClient _notificationClient;

    public AudioDeviceNotification()
    {
        _notificationClient = _enumerator.CreateNotificationClient(true);
        _notificationClient.DeviceStateChanged += (_, _) => OnChanged();
        _notificationClient.DeviceAdded += (_, _) => OnChanged();
        _notificationClient.DeviceRemoved += (_, _) => OnChanged();
    }

    public event EventHandler? CaptureDevicesCountChanged;

    public int CaptureDevicesCount => _enumerator.EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.Active).Count;

    private void OnChanged() => CaptureDevicesCountChanged?.Invoke(this, EventArgs.Empty);

    public void Dispose() => _enumerator.Dispose();
}
