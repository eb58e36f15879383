/*
 * Holds the external source panel's ONVIF discovery results, detector list and snapshot status for
 * binding. Devices and detectors are kept in private collections. Changes to them are announced by
 * incrementing a revision counter rather than by per-item notifications, so readers re-fetch on a
 * revision change. DiscoveredHosts is the bound host list and is filled alongside the host-keyed
 * dictionary.
 */
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using ConfigGUI.Services;

namespace ConfigGUI.ViewModel.EditChannelModules;

// Observable state for the external source panel.
public sealed class ExternalSourceState : NotifyObject
{
    private bool _isOnvifDiscoveryInProgress;
    /// <summary>
    /// Host keys compare without regard to case. SetDiscoveredDevices stores the host as given,
    /// while UpsertDiscoveredDevice and TryGetDevice trim it.
    /// </summary>
    private readonly Dictionary<string, OnvifDiscoveredDevice> _discoveredDevicesByHost = new(StringComparer.OrdinalIgnoreCase);
    private readonly List<TelreRex.Analytics.Core.SokolDetectorInfo> _availableDetectors = new();
    /// <summary>
    /// Both revision counters increase after every Set or Upsert call, even when the contents end
    /// up unchanged, so a listener can simply re-read.
    /// </summary>
    private int _devicesRevision;
    private int _availableDetectorsRevision;

    public bool IsOnvifDiscoveryInProgress
    {
        get => _isOnvifDiscoveryInProgress;
        set => RaisePropertyChanged(ref _isOnvifDiscoveryInProgress, value);
    }

    public int DevicesRevision
    {
        get => _devicesRevision;
        private set => RaisePropertyChanged(ref _devicesRevision, value);
    }

    public int AvailableDetectorsRevision
    {
        get => _availableDetectorsRevision;
        private set => RaisePropertyChanged(ref _availableDetectorsRevision, value);
    }

    public ObservableCollection<string> DiscoveredHosts { get; } = new();

    private BitmapImage? _snapshotImage;
    public BitmapImage? SnapshotImage
    {
        get => _snapshotImage;
        set
        {
            // HasSnapshotImage is announced only when the setter reports an actual change; an
            // equal value returns early. The error text setter below follows the same pattern.
            if (!RaisePropertyChanged(ref _snapshotImage, value))
                return;

            OnPropertyChanged(nameof(HasSnapshotImage));
        }
    }

    public bool HasSnapshotImage => SnapshotImage != null;

    private bool _isSnapshotLoading;
    public bool IsSnapshotLoading
    {
        get => _isSnapshotLoading;
        set => RaisePropertyChanged(ref _isSnapshotLoading, value);
    }

    private string? _snapshotErrorText;
    public string? SnapshotErrorText
    {
        get => _snapshotErrorText;
        set
        {
            if (!RaisePropertyChanged(ref _snapshotErrorText, value))
                return;

            OnPropertyChanged(nameof(HasSnapshotError));
        }
    }

    public bool HasSnapshotError => !string.IsNullOrWhiteSpace(SnapshotErrorText);

    public void SetAvailableDetectors(IReadOnlyList<TelreRex.Analytics.Core.SokolDetectorInfo>? detectors)
    {
        _availableDetectors.Clear();
        if (detectors != null)
        {
            var keys = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var detector in detectors)
            {
                // Skips null entries and blank types. Duplicate types, compared without case, keep
                // the first entry, so types "Fire" then "fire" keep only the first.
                if (detector == null || string.IsNullOrWhiteSpace(detector.Type) || !keys.Add(detector.Type))
                    continue;

                _availableDetectors.Add(detector);
            }
        }

        // Also increases when detectors is null, which leaves the list empty.
        AvailableDetectorsRevision++;
    }

    public IReadOnlyList<TelreRex.Analytics.Core.SokolDetectorInfo> GetAvailableDetectorsSnapshot()
    {
        // Returns a copy, so a later SetAvailableDetectors call does not change what the caller
        // holds.
        return _availableDetectors.ToArray();
    }

    public void SetDiscoveredDevices(IReadOnlyList<OnvifDiscoveredDevice>? devices)
    {
        _discoveredDevicesByHost.Clear();
        DiscoveredHosts.Clear();

        if (devices != null)
        {
            foreach (var device in devices)
            {
                if (string.IsNullOrWhiteSpace(device?.Host))
                    continue;

                // A later device with the same host, ignoring case, replaces the earlier one in
                // the dictionary. DiscoveredHosts still gets one Add per device.
                _discoveredDevicesByHost[device.Host] = device;
                DiscoveredHosts.Add(device.Host);
            }
        }

        DevicesRevision++;
    }

    public void UpsertDiscoveredDevice(OnvifDiscoveredDevice device)
    {
        if (string.IsNullOrWhiteSpace(device?.Host))
            return;

        // The host is trimmed before use as a key, and the case-insensitive Contains check keeps
        // DiscoveredHosts from gaining a second entry for the same host.
        var host = device.Host.Trim();
        _discoveredDevicesByHost[host] = device;
        if (!DiscoveredHosts.Contains(host, StringComparer.OrdinalIgnoreCase))
            DiscoveredHosts.Add(host);

        DevicesRevision++;
    }

    public bool TryGetDevice(string? host, out OnvifDiscoveredDevice? device)
    {
        if (string.IsNullOrWhiteSpace(host))
        {
            device = null;
            return false;
        }

        // Lookups trim the host the same way UpsertDiscoveredDevice does.
        return _discoveredDevicesByHost.TryGetValue(host.Trim(), out device);
    }
}
