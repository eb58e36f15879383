/*
 * Drives a camera's pan, tilt and zoom over ONVIF for one channel. Every command first awaits
 * CheckInited, which runs Init once: Init reads the device capabilities, takes the first media
 * profile token and the first PTZ node, and then stores the PTZ proxy. Pan and tilt commands start
 * a continuous move that lasts until Stop is called, while zoom moves for half a second and then
 * stops. Speeds are the node's velocity-range maximum times the direction, divided by a divisor
 * that Apply sets. Dispose cancels the lifetime token and disposes the dispatcher, and only its
 * first call does so.
 */
using Catel.MVVM;
using TelreRex.Onvif;
using TelreRex.ptz;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TelreRex.Configurator.SDK.Models.Channels;

public class OnvifPTZSession : IDisposable
{
    const string DeviceXAddress = "/onvif/device_service";

    readonly CancellationTokenSource _lifetime;
    readonly OnvifCameraDispatcher _onvifDispatcher;

    global::Onvif.Services.PTZ? _proxy;
    string? _profileToken;
    private readonly object _syncRoot = new();

    private Task? _initTask;

    private global::Onvif.Services.PTZNode? _ptzNode;

    /// <summary>
    /// This is true only after Init has stored a node whose first continuous pan-tilt velocity
    /// space has a Y maximum above float.Epsilon. Before Init, it is false.
    /// </summary>
    public bool IsVerticalPanSupported => _ptzNode?.SupportedPTZSpaces.ContinuousPanTiltVelocitySpace.FirstOrDefault()?.YRange.Max is not null and > float.Epsilon;

    public bool IsHorizontalPanSupported => _ptzNode?.SupportedPTZSpaces.ContinuousPanTiltVelocitySpace.FirstOrDefault()?.XRange.Max is not null and > float.Epsilon;

    public bool IsZoomSupported => _ptzNode?.SupportedPTZSpaces.ContinuousZoomVelocitySpace.FirstOrDefault()?.XRange.Max is not null and > float.Epsilon;

    public bool IsFocusSupported => false;

    /// <summary>
    /// Init assigns _proxy as its last step, so this turns true only after every step of Init has
    /// succeeded.
    /// </summary>
    public bool IsInited => _proxy != null;

    private int _disposed;

    public OnvifPTZSession(TelreRexChannel channel, Action<string>? trace)
    {
        _lifetime = new CancellationTokenSource();

        _onvifDispatcher = new OnvifCameraDispatcher(channel, trace);
    }

    public void Dispose()
    {
        // Only the first caller gets 0 back, so concurrent or repeated calls skip the teardown.
        if (Interlocked.Exchange(ref _disposed, 1) != 0)
        {
            return;
        }
        
        // Cancel runs before Dispose because calling Cancel on a disposed CancellationTokenSource
        // throws.
        _lifetime.Cancel();

        _onvifDispatcher.Dispose();

        _lifetime.Dispose();
    }

    async Task Init(CancellationToken cancellationToken)
    {
        try
        {
            // The device and media sessions use the caller's token. The PTZ proxy uses
            // _lifetime.Token, so it outlives the call that triggered Init.
            var deviceSession = _onvifDispatcher.CreateSession<global::Onvif.Services.Device>(DeviceXAddress, cancellationToken);

            var capabilities = await deviceSession.GetCapabilitiesAsync(new global::Onvif.Services.GetCapabilitiesRequest())
                .ConfigureAwait(false);

            var serviceUri = capabilities.Capabilities.PTZ?.XAddr;

            // The catch below turns this into a retry. It clears _initTask, the awaiting caller
            // sees a completed task, and with _proxy still null, no command is sent.
            if (serviceUri == null)
                throw new NotSupportedException();

            var mediaSession = _onvifDispatcher.CreateSession<global::Onvif.Services.Media>(GetAbsoluteUri(capabilities.Capabilities.Media.XAddr), cancellationToken);

            var profiles = await mediaSession.GetProfilesAsync(new global::Onvif.Services.GetProfilesRequest()).ConfigureAwait(false);

            // If the device returns no profiles, the token is null.
            _profileToken = profiles.Profiles.Select(p => p.token).FirstOrDefault();

            var proxy = _onvifDispatcher.CreateSession<global::Onvif.Services.PTZ>(GetAbsoluteUri(serviceUri), _lifetime.Token);

            var getNodesResponse = await proxy.GetNodesAsync(new global::Onvif.Services.GetNodesRequest()).ConfigureAwait(false);

            _ptzNode = getNodesResponse.PTZNode.FirstOrDefault();

            _proxy = proxy;
        }
        catch(Exception ex)
        {
            // CheckInited reads and writes _initTask under the same lock.
            lock (_syncRoot)
            {
                _initTask = null;
            }
        }
    }

    /// <summary>
    /// Once the proxy is set, this returns a completed task. Until then, concurrent callers share
    /// one Init task, which runs with the first caller's token.
    /// </summary>
    public Task CheckInited(CancellationToken cancellationToken)
    {
        lock (_syncRoot)
        {
            if (_proxy is not null)
                return Task.CompletedTask;

            if (_initTask == null)
            {
                _initTask = Init(cancellationToken);
            }
        }

        return _initTask;
    }

    public async Task Stop(CancellationToken cancellationToken)
    {
        await CheckInited(cancellationToken).ConfigureAwait(false);

        if (_proxy != null)
            await _proxy.StopAsync(new global::Onvif.Services.StopRequest1(_profileToken, true, true)).ConfigureAwait(false);
    }

    public Task Left(CancellationToken cancellationToken)
    {
        return PanTiltAsync(-1,0, cancellationToken);
    }

    public Task Right(CancellationToken cancellationToken)
    {
        return PanTiltAsync(1, 0, cancellationToken);
    }

    public Task Up(CancellationToken cancellationToken)
    {
        return PanTiltAsync(0, 1, cancellationToken);
    }

    public Task Down(CancellationToken cancellationToken)
    {
        return PanTiltAsync(0, -1, cancellationToken);
    }
    
    public Task UpLeft(CancellationToken cancellationToken)
    {
        return PanTiltAsync(-1, 1, cancellationToken);
    }

    public Task UpRight(CancellationToken cancellationToken)
    {
        return PanTiltAsync(1, 1, cancellationToken);
    }

    public Task DownLeft(CancellationToken cancellationToken)
    {
        return PanTiltAsync(-1, -1, cancellationToken);
    }

    public Task DownRight(CancellationToken cancellationToken)
    {
        return PanTiltAsync(1, -1, cancellationToken);
    }

    public Task ZoomIn(CancellationToken cancellationToken)
    {
        return ZoomAsync(1, cancellationToken);
    }

    public Task ZoomOut(CancellationToken cancellationToken)
    {
        return ZoomAsync(-1, cancellationToken);
    }

    /// <summary>
    /// The speed is built before CheckInited, so the very first command falls back to a maximum of
    /// 1. For example, x = 1 with a range max of 1 and the default divisor of 100 sends 0.01. After
    /// Apply with PanTiltSpeed 50, the divisor is 2, so 0.5 is sent.
    /// </summary>
    public async Task PanTiltAsync(float x, float y, CancellationToken cancellationToken)
    {
        var speed = new global::Onvif.Services.PTZSpeed
        {
            PanTilt = new global::Onvif.Services.Vector2D
            {
                x = x * (_ptzNode?.SupportedPTZSpaces.ContinuousPanTiltVelocitySpace.First().XRange.Max ?? 1) / _panTiltSpeed,

                y = y * (_ptzNode?.SupportedPTZSpaces.ContinuousPanTiltVelocitySpace.First().YRange.Max ?? 1) / _panTiltSpeed
            }
        };

        await CheckInited(cancellationToken).ConfigureAwait(false);

        if (_proxy != null)
            await _proxy.ContinuousMoveAsync(new global::Onvif.Services.ContinuousMoveRequest(_profileToken, speed, null)).ConfigureAwait(false);
    }

    async Task ZoomAsync(float z, CancellationToken cancellationToken)
    {
        var speed = new global::Onvif.Services.PTZSpeed
        {
            Zoom = new global::Onvif.Services.Vector1D
            {
                x = z * (_ptzNode?.SupportedPTZSpaces.ContinuousZoomVelocitySpace.First().XRange.Max ?? 1) / _zoomSpeed
            }
        };

        await CheckInited(cancellationToken).ConfigureAwait(false);

        if (_proxy != null)
            await _proxy.ContinuousMoveAsync(new global::Onvif.Services.ContinuousMoveRequest(_profileToken, speed, null)).ConfigureAwait(false);

        try
        {
            // The finally block sends Stop even when cancellation ends the delay early. The
            // cancellation exception is then rethrown to the caller.
            await Task.Delay(TimeSpan.FromSeconds(0.5), cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            if (_proxy != null)
                await _proxy.StopAsync(new global::Onvif.Services.StopRequest1(_profileToken, true, true)).ConfigureAwait(false);
        }
    }

    static string GetAbsoluteUri(string uriString)
    {
        if (string.IsNullOrEmpty(uriString))
            return string.Empty;

        string uri = uriString;

        if (uriString.Contains("http:"))
        {
            Uri url = new Uri(uriString);
            uri = url.AbsolutePath;
        }

        return uri;
    }

    /// <summary>
    /// These are divisors, not speeds. Until Apply runs, a direction of 1 moves at one hundredth of
    /// the range maximum.
    /// </summary>
    private float _panTiltSpeed = 100;
    private float _zoomSpeed = 100;

    public void Apply(in PTZUserPreferences value)
    {
        // The preference is clamped to 1..100 and then inverted. A preference of 100 gives a
        // divisor of 1, which is the full range maximum. A preference of 25 gives 4, which is a
        // quarter of the maximum, and 0 is clamped to 1, giving a divisor of 100.
        _panTiltSpeed = 100F / Math.Min(100, Math.Max(1, value.PanTiltSpeed));
        _zoomSpeed = 100F / Math.Min(100, Math.Max(1, value.ZoomSpeed));
    }
}
