/*
 * Drives a camera's pan, tilt, zoom and presets over ONVIF, sending each request through a new PTZ
 * proxy from the camera dispatcher. Directional and zoom commands turn a direction code into a
 * unit X/Y vector, scale it by a percent speed and by the maximum of the camera's continuous
 * velocity range, and send a ContinuousMove. Those ranges come from JSON strings on the channel,
 * which the nested helper parses once in the constructor. Presets are fetched lazily and cached in
 * an array whose positions serve as indexes; the cache is cleared after a save or a removal. A
 * shared cancellation source, cancelled by Dispose, aborts requests in flight, and each request
 * also has its own timeout.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using TelreRex.Onvif;
using TelreRex.Utils;

using Onvif.Services;
using OnvifServices = Onvif.Services;

namespace TelreRex.ptz
{
    /// <summary>Real implementation which uses Onvif protocol.</summary>
    internal class DominationOnvifPtzSession : IPTZSession, IDisposable
    {
        /// <summary>
        /// Time limit for each camera request. ExecutePtzCommandAsync turns a cancellation caused
        /// by it into TimeoutException; PanTiltAsyncInternal has no such conversion.
        /// </summary>
        private static readonly TimeSpan TimeOut = TimeSpan.FromSeconds(8);
        /// <summary>
        /// Used until Apply supplies other preferences; GetPanTiltSpeed and GetZoomSpeed read
        /// whichever preferences are current at command time.
        /// </summary>
        private static readonly PTZUserPreferences DefaultUserPreferences =
            new PTZUserPreferences(4, 4);

        /// <summary>
        /// Direction codes for ContinuousMoveAsync and GetXYFromVector. The zoom codes travel in
        /// the same parameter and share values with pan codes (VectorZoomIn equals VectorDownLeft),
        /// so ContinuousMoveAsync decides which meaning applies from which speed is nonzero.
        /// </summary>
        private const Int32 VectorZoomOut = 0;
        private const Int32 VectorZoomIn = 1;
        private const Int32 VectorDownLeft = 1;
        private const Int32 VectorDown = 2;
        private const Int32 VectorDownRight = 3;
        private const Int32 VectorLeft = 4;
        private const Int32 VectorRight = 6;
        private const Int32 VectorUpLeft = 7;
        private const Int32 VectorUp = 8;
        private const Int32 VectorUpRight = 9;

        /// <summary>
        /// Creates the per-request PTZ proxies and is disposed together with the session.
        /// </summary>
        private readonly OnvifCameraDispatcher _onvifDispatcher;
        /// <summary>
        /// Profile token sent in every PTZ request; _xAddress is the service address each proxy is
        /// created for.
        /// </summary>
        private readonly string _profileToken;
        private readonly string _xAddress;
        /// <summary>
        /// Continuous velocity spaces parsed from the channel. It stays null if parsing fails, and
        /// BuildPTZRequest then scales by 1 instead of a range maximum.
        /// </summary>
        private readonly OnvifServices.PTZNode _ptzNode;
        /// <summary>
        /// Cancelled by Dispose. ExecutePtzCommandAsync links it with its per-call timeout, while
        /// PanTiltAsyncInternal registers the timeout's Cancel on it, so either way a dispose
        /// aborts the request.
        /// </summary>
        private readonly CancellationTokenSource _globalCancellationTokenSource;
        /// <summary>
        /// Set to 1 atomically by Dispose, so the teardown runs once even if Dispose is called
        /// repeatedly or from several threads.
        /// </summary>
        private int _disposed;
        private PTZUserPreferences PtzUserPreferences { get; set; } = DefaultUserPreferences;
        /// <summary>
        /// Guards _panTiltTask and _nextPanTilt. _panTiltTask is the pan/tilt move in flight, or
        /// null when idle. _nextPanTilt keeps only the latest request made during that move, so
        /// intermediate requests are dropped.
        /// </summary>
        private readonly Object _panTiltSyncRoot = new Object();
        private Task _panTiltTask;
        private PointF? _nextPanTilt;
        /// <summary>
        /// This holds the presets fetched from the camera. It stays unset until the first fetch and
        /// is then reused until a preset is saved or removed through this session. List positions
        /// act as preset indexes.
        /// </summary>
        private PTZPreset[] _prepositions;

        /// <summary>
        /// Takes the profile token and PTZ address from the channel and parses its velocity-space
        /// JSON once, for use in every later request.
        /// </summary>
        public DominationOnvifPtzSession(TelreRexChannel channel, Action<string> trace)
        {
            _onvifDispatcher = new OnvifCameraDispatcher(channel, trace);
            _profileToken = channel.OnvifProfileToken;
            _xAddress = channel.OnvifPtzXAddr;
            _globalCancellationTokenSource = new CancellationTokenSource();

            // Any parse exception, including one from a null JSON string, is swallowed and leaves
            // _ptzNode null, so construction still succeeds.
            try
            {
                _ptzNode = JsonHelper.ParsePtzNode(
                    channel.OnvifContPanTiltVelSpace,
                    channel.OnvifContZoomVelSpace);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The shared token is cancelled first, so pending requests observe cancellation before the
        /// dispatcher is disposed; the token source itself is disposed last.
        /// </summary>
        public void Dispose()
        {
            if (Interlocked.Exchange(ref _disposed, 1) != 0)
            {
                return;
            }

            _globalCancellationTokenSource.Cancel();
            _onvifDispatcher.Dispose();
            _globalCancellationTokenSource.Dispose();
        }

        /// <summary>
        /// Coalesces pan/tilt requests. When none is in flight, it starts one. Otherwise it records
        /// the coordinates as the next request, overwriting any earlier pending one, and returns
        /// the in-flight task. Awaiting that task also waits for the follow-up, because
        /// PanTiltAsyncInternal awaits it before finishing. Example: (0.1,0), (0.5,0) and (0.9,0)
        /// sent in quick succession produce moves for (0.1,0) and then (0.9,0) only.
        /// </summary>
        public Task PanTiltAsync(float x, float y)
        {
            lock (_panTiltSyncRoot)
            {
                if (_panTiltTask == null)
                {
                    var task = PanTiltAsyncInternal(x, y);
                    // A task that completed synchronously has already run its finally block and
                    // cleared _panTiltTask; Monitor locks are reentrant, so that block could take
                    // the lock on this thread. Storing the task would leave a finished task that
                    // later calls keep returning and never replace.
                    if (task.IsCompleted)
                    {
                        return task;
                    }

                    _panTiltTask = task;
                }
                else
                {
                    _nextPanTilt = new PointF(x, y);
                }

                return _panTiltTask;
            }
        }

        /// <summary>
        /// Sends one ContinuousMove for the given input. Whether it succeeds or not, it then clears
        /// the in-flight slot and takes the pending request. The pending request is sent only when
        /// the move completed without an exception; otherwise it is dropped as the exception
        /// propagates.
        /// </summary>
        private async Task PanTiltAsyncInternal(float x, float y)
        {
            PointF? nextPanTilt = null;

            // Only the direction code and percent speed from PtzSessionBase are used afterwards: x
            // and y are overwritten with that direction's unit vector from GetXYFromVector.
            PtzSessionBase.CalculateDirectionAndSpeed(x, y, out int direction, out int speedPerCent);
            GetXYFromVector(direction, out x, out y);

            try
            {
                using (var timeoutTokenSource = new CancellationTokenSource(TimeOut))
                {
                    // This registration lets Dispose cancel this request's timeout source, so a
                    // dispose ends the call the same way a timeout does. It is removed when the
                    // using block ends.
                    using (var disposeRegistration = _globalCancellationTokenSource.Token.Register(timeoutTokenSource.Cancel))
                    {
                        var proxy = _onvifDispatcher.CreateSession<OnvifServices.PTZ>(_xAddress, timeoutTokenSource.Token);

                        // Zoom speed 0 gives a zero zoom velocity alongside the pan/tilt vector.
                        var ptzSpeed = BuildPTZRequest(speedPerCent, zoomSpeedPerCent: 0, false, x, y);
                        var request = new ContinuousMoveRequest
                        {
                            ProfileToken = _profileToken,
                            Velocity = ptzSpeed
                        };
                        await proxy.ContinuousMoveAsync(request).ConfigureAwait(continueOnCapturedContext: false);
                    }
                }
            }
            finally
            {
                // The slot is cleared and the pending point is taken under one lock. Without it, a
                // PanTiltAsync call in between could store a point nobody sends, or start a second
                // move in parallel.
                lock (_panTiltSyncRoot)
                {
                    _panTiltTask = null;
                    nextPanTilt = _nextPanTilt;
                    _nextPanTilt = null;
                }
            }

            // The follow-up goes through PanTiltAsync rather than the internal method, so it
            // re-enters the coalescing logic and becomes the new in-flight task.
            if (nextPanTilt.HasValue)
            {
                await PanTiltAsync(nextPanTilt.Value.X, nextPanTilt.Value.Y).ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        /// <summary>
        /// One request halts both pan/tilt and zoom for the profile.
        /// </summary>
        public Task Stop()
        {
            return ExecutePtzCommandAsync(proxy =>
            {
                return proxy.StopAsync(new StopRequest1
                {
                    PanTilt = true,
                    Zoom = true,
                    ProfileToken = _profileToken
                });
            });
        }

        /// <summary>
        /// Each directional command uses the pan/tilt speed from the current preferences and zero
        /// zoom speed, so ContinuousMoveAsync takes its pan/tilt branch and reads the code as a
        /// direction.
        /// </summary>
        public Task Left()
        {
            return ExecutePtzCommandAsync(proxy =>
            {
                return ContinuousMoveAsync(
                    proxy,
                    vectorPanTilt: VectorLeft,
                    panTiltSpeedPerCent: GetPanTiltSpeed(),
                    zoomSpeedPerCent: 0);
            });
        }

        public Task Right()
        {
            return ExecutePtzCommandAsync(proxy =>
            {
                return ContinuousMoveAsync(
                    proxy,
                    vectorPanTilt: VectorRight,
                    panTiltSpeedPerCent: GetPanTiltSpeed(),
                    zoomSpeedPerCent: 0);
            });
        }

        public Task Up()
        {
            return ExecutePtzCommandAsync(proxy =>
            {
                return ContinuousMoveAsync(
                    proxy,
                    vectorPanTilt: VectorUp,
                    panTiltSpeedPerCent: GetPanTiltSpeed(),
                    zoomSpeedPerCent: 0);
            });
        }

        public Task Down()
        {
            return ExecutePtzCommandAsync(proxy =>
            {
                return ContinuousMoveAsync(
                    proxy,
                    vectorPanTilt: VectorDown,
                    panTiltSpeedPerCent: GetPanTiltSpeed(),
                    zoomSpeedPerCent: 0);
            });
        }

        /// <summary>
        /// Pan/tilt speed 0 makes ContinuousMoveAsync read the code as a zoom direction. If the
        /// zoom preference is 0, neither branch applies and the request carries zero velocity on
        /// both axes.
        /// </summary>
        public Task ZoomIn()
        {
            return ExecutePtzCommandAsync(proxy =>
            {
                return ContinuousMoveAsync(proxy, VectorZoomIn, panTiltSpeedPerCent: 0, GetZoomSpeed());
            });
        }

        public Task ZoomOut()
        {
            return ExecutePtzCommandAsync(proxy =>
            {
                return ContinuousMoveAsync(proxy, VectorZoomOut, panTiltSpeedPerCent: 0, GetZoomSpeed());
            });
        }

        public Task FocusIn()
        {
            return ExecutePtzCommandAsync(proxy =>
            {
                return TaskExt.CompletedTask;
            });
        }

        public Task FocusOut()
        {
            return ExecutePtzCommandAsync(proxy =>
            {
                return TaskExt.CompletedTask;
            });
        }

        /// <summary>
        /// Diagonal codes set both axes to magnitude 1, and BuildPTZRequest scales each axis by its
        /// own range maximum.
        /// </summary>
        public Task UpLeft()
        {
            return ExecutePtzCommandAsync(proxy =>
            {
                return ContinuousMoveAsync(
                    proxy,
                    vectorPanTilt: VectorUpLeft,
                    panTiltSpeedPerCent: GetPanTiltSpeed(),
                    zoomSpeedPerCent: 0);
            });
        }

        public Task UpRight()
        {
            return ExecutePtzCommandAsync(proxy =>
            {
                return ContinuousMoveAsync(
                    proxy,
                    vectorPanTilt: VectorUpRight,
                    panTiltSpeedPerCent: GetPanTiltSpeed(),
                    zoomSpeedPerCent: 0);
            });
        }

        public Task DownLeft()
        {
            return ExecutePtzCommandAsync(proxy =>
            {
                return ContinuousMoveAsync(
                    proxy,
                    vectorPanTilt: VectorDownLeft,
                    panTiltSpeedPerCent: GetPanTiltSpeed(),
                    zoomSpeedPerCent: 0);
            });
        }

        public Task DownRight()
        {
            return ExecutePtzCommandAsync(proxy =>
            {
                return ContinuousMoveAsync(
                    proxy,
                    vectorPanTilt: VectorDownRight,
                    panTiltSpeedPerCent: GetPanTiltSpeed(),
                    zoomSpeedPerCent: 0);
            });
        }

        /// <summary>
        /// The index is turned into a preset token through the cached list, which is fetched first
        /// if it is empty.
        /// </summary>
        public Task GoToPosition(int position)
        {
            return ExecutePtzCommandAsync(async proxy =>
            {
                var prepositionToken = await GetPrepositionToken(proxy, position).ConfigureAwait(continueOnCapturedContext: false);
                await proxy.GotoPresetAsync(new GotoPresetRequest
                {
                    ProfileToken = _profileToken,
                    PresetToken = prepositionToken,
                }).ConfigureAwait(continueOnCapturedContext: false);
            });
        }

        /// <summary>
        /// The preset found at that index is written with the index as its name; for example,
        /// position 3 is saved with the name "3".
        /// </summary>
        public Task SaveCurrentPosition(int position)
        {
            return ExecutePtzCommandAsync(async proxy =>
            {
                var prepositionToken = await GetPrepositionToken(proxy, position).ConfigureAwait(continueOnCapturedContext: false);
                await proxy.SetPresetAsync(new SetPresetRequest
                {
                    ProfileToken = _profileToken,
                    PresetToken = prepositionToken,
                    PresetName = position.ToString()
                }).ConfigureAwait(continueOnCapturedContext: false);
                // The cache is cleared only after SetPresetAsync completes, so the next lookup
                // fetches the list from the camera again. If the call throws, the old cache is
                // kept.
                _prepositions = null;
            });
        }

        public Boolean IsRemoveCurrentPositionSupported => true;

        public Task RemoveCurrentPosition(int position)
        {
            return ExecutePtzCommandAsync(async proxy =>
            {
                var prepositionToken = await GetPrepositionToken(proxy, position).ConfigureAwait(continueOnCapturedContext: false);
                await proxy.RemovePresetAsync(new RemovePresetRequest(_profileToken, prepositionToken));
                // Clearing the cache makes later index-to-token lookups use the camera's list as
                // it stands after the removal.
                _prepositions = null;
            });
        }

        public Task StartReloadPrepositionsFromCamera()
        {
            return TaskExt.CompletedTask;
        }

        public Boolean IsPrepositionNamesSupported => true;

        /// <summary>
        /// Runs AcquirePrepositions inside the shared timeout and cancellation wrapper and captures
        /// the array through a closure, because ExecutePtzCommandAsync returns no value. Each
        /// preset's array position becomes its PositionPreset index, which is the index
        /// GoToPosition, SaveCurrentPosition and RemoveCurrentPosition accept. A null preset list
        /// gives an empty result.
        /// </summary>
        public async Task<IReadOnlyList<PositionPreset>> GetPrepositionsNames()
        {
            PTZPreset[] prepositions = null;
            await ExecutePtzCommandAsync(async proxy =>
            {
                var p = await AcquirePrepositions(proxy).ConfigureAwait(continueOnCapturedContext: false);
                prepositions = p;
            }).ConfigureAwait(continueOnCapturedContext: false);

            if (prepositions == null)
            {
                return new PositionPreset[0];
            }

            return prepositions.Select((item, index) => new PositionPreset(index, item.Name)).ToArray();
        }

        /// <summary>
        /// Uses the same capture pattern, but pairs each preset's name with its token instead of
        /// its index.
        /// </summary>
        public async Task<IReadOnlyList<OnvifPrepositionTokenDescriptor>> GetPrepositionsTokensAsync()
        {
            PTZPreset[] prepositions = null;
            await ExecutePtzCommandAsync(async proxy =>
            {
                prepositions = await AcquirePrepositions(proxy).ConfigureAwait(continueOnCapturedContext: false);
            }).ConfigureAwait(continueOnCapturedContext: false);

            if (prepositions == null)
            {
                return new OnvifPrepositionTokenDescriptor[0];
            }

            return prepositions.Select(item => new OnvifPrepositionTokenDescriptor(item.Name, item.token)).ToArray();
        }

        /// <summary>
        /// Takes effect on the next directional or zoom command. PanTiltAsync derives its speed
        /// from its own input and does not read these preferences.
        /// </summary>
        public void Apply(PTZUserPreferences preferences)
        {
            PtzUserPreferences = preferences;
        }

        /// <summary>
        /// Capability flags reported to callers. Auto-pan is reported as unsupported, and AutoPan
        /// below returns at once.
        /// </summary>
        Boolean IPTZSession.IsZoomSupported => true;
        Boolean IPTZSession.IsHorizontalPanSupported => true;
        Boolean IPTZSession.IsVerticalPanSupported => true;
        Boolean IPTZSession.IsFocusSupported => true;
        Boolean IPTZSession.IsAutoPanSupported => false;
        Task IPTZSession.AutoPan(Boolean on)
        {
            return TaskExt.CompletedTask;
        }

        /// <summary>
        /// Returns null when there is no preset list or the index is at or past its end. A negative
        /// index reaches the array access and throws IndexOutOfRangeException.
        /// </summary>
        private async Task<String> GetPrepositionToken(OnvifServices.PTZ proxy, Int32 positionIndex)
        {
            var prepositions = await AcquirePrepositions(proxy).ConfigureAwait(continueOnCapturedContext: false);
            if (prepositions == null)
            {
                return null;
            }

            var item = positionIndex >= prepositions.Length ? null : prepositions[positionIndex];
            return item?.token;
        }

        /// <summary>
        /// Contacts the camera only when the cache is empty; otherwise it returns the cached array.
        /// If the camera's response holds a null preset array, nothing is cached, and every later
        /// call fetches again.
        /// </summary>
        private async Task<PTZPreset[]> AcquirePrepositions(OnvifServices.PTZ proxy)
        {
            if (_prepositions == null)
            {
                var response = await proxy.GetPresetsAsync(new GetPresetsRequest1
                {
                    ProfileToken = _profileToken
                }).ConfigureAwait(continueOnCapturedContext: false);
                _prepositions = response.Preset;
            }

            return _prepositions;
        }

        /// <summary>
        /// Runs one action against a new PTZ proxy, under a token that fires on Dispose or after
        /// TimeOut, whichever comes first. A cancellation while the timeout has fired becomes
        /// TimeoutException. A cancellation caused only by Dispose propagates as
        /// OperationCanceledException.
        /// </summary>
        private async Task ExecutePtzCommandAsync(Func<global::Onvif.Services.PTZ, Task> action)
        {
            CancellationToken globalToken;
            try
            {
                // Reading Token from a disposed CancellationTokenSource throws
                // ObjectDisposedException. After Dispose, the call is therefore reported as
                // cancelled before any proxy is created.
                globalToken = _globalCancellationTokenSource.Token;
            }
            catch (ObjectDisposedException)
            {
                throw new OperationCanceledException();
            }

            // Both token sources are disposed when the action ends, which also releases the
            // timeout's timer.
            using (var timeoutTokenSource = new CancellationTokenSource(TimeOut))
            {
                using (var cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(globalToken, timeoutTokenSource.Token))
                {
                    try
                    {
                        var proxy = _onvifDispatcher.CreateSession<global::Onvif.Services.PTZ>(_xAddress, cancellationTokenSource.Token);
                        await action(proxy).ConfigureAwait(continueOnCapturedContext: false);
                    }
                    catch (OperationCanceledException) when (timeoutTokenSource.IsCancellationRequested)
                    {
                        throw new TimeoutException();
                    }
                }
            }
        }

        private Single GetPanTiltSpeed() => PtzUserPreferences.PanTiltSpeed;
        private Single GetZoomSpeed() => PtzUserPreferences.ZoomSpeed;

        /// <summary>
        /// Chooses between pan/tilt and zoom by which speed is nonzero. Example: VectorLeft with
        /// pan speed 50 and zoom 0 gives x = -1, y = 0, and BuildPTZRequest with a range maximum of
        /// 1 turns that into a pan velocity of -0.5.
        /// </summary>
        private Task ContinuousMoveAsync(OnvifServices.PTZ ptzProxy, Int32 vectorPanTilt, Single panTiltSpeedPerCent, Single zoomSpeedPerCent)
        {
            Boolean zoomIn = false;
            Single x = 0;
            Single y = 0;
            if (panTiltSpeedPerCent != 0 && zoomSpeedPerCent == 0)
            {
                GetXYFromVector(vectorPanTilt, out x, out y);
            }
            else if (zoomSpeedPerCent != 0)
            {
                // When both speeds are nonzero, this branch wins. x and y stay 0, so the pan/tilt
                // speed is sent with a zero vector and only zoom moves.
                zoomIn = vectorPanTilt == VectorZoomIn;
            }

            var ptzSpeed = BuildPTZRequest(panTiltSpeedPerCent, zoomSpeedPerCent, zoomIn, x, y);
            var request = new ContinuousMoveRequest
            {
                ProfileToken = _profileToken,
                Velocity = ptzSpeed
            };
            return ptzProxy.ContinuousMoveAsync(request);
        }

        /// <summary>
        /// Scales percent speeds into camera units: it multiplies by the maximum of the first
        /// continuous velocity space and divides by 100, using 1 as the maximum when no node was
        /// parsed. Zoom is negative unless zoomIn is set. Example: zoom 40 with a maximum of 1
        /// gives 0.4 in and -0.4 out. Pan 40 with direction (-1, 1) and maxima of 1 gives PanTilt
        /// (-0.4, 0.4).
        /// </summary>
        private OnvifServices.PTZSpeed BuildPTZRequest(Single panTiltSpeedPerCent, Single zoomSpeedPerCent, Boolean zoomIn, Single xPanTilt, Single yPanTilt)
        {
            var ptzSpeed = new OnvifServices.PTZSpeed();

            try
            {
                // First() throws when the node lists no zoom space. The catch below then leaves
                // Zoom unset, so the request has no zoom component.
                var zoom = _ptzNode?.SupportedPTZSpaces.ContinuousZoomVelocitySpace.First();
                ptzSpeed.Zoom = new OnvifServices.Vector1D { x = (zoomSpeedPerCent * (zoom?.XRange.Max ?? 1)) / 100 };
                if (!zoomIn)
                {
                    ptzSpeed.Zoom.x = -1 * ptzSpeed.Zoom.x;
                }
            }
            catch
            {
                /* Не обрабатываем проблемы с поддержкой команд камерой. Раньше было как-то иначе. Не вижу смысла обрабатывать.
                  Если команда не поддерживается, то к нам вернется Fault. */
            }

            try
            {
                // In the same way, a missing pan/tilt space leaves PanTilt unset. Y uses
                // YRange.Max, so the two axes can move at different rates for the same percent.
                var panTilt = _ptzNode?.SupportedPTZSpaces.ContinuousPanTiltVelocitySpace.First();
                ptzSpeed.PanTilt = new OnvifServices.Vector2D
                {
                    x = xPanTilt * panTiltSpeedPerCent * (panTilt?.XRange.Max ?? 1) / 100,
                    y = yPanTilt * panTiltSpeedPerCent * (panTilt?.YRange.Max ?? 1) / 100
                };
            }
            catch
            {
                /* Не обрабатываем проблемы с поддержкой команд камерой. Раньше было как-то иначе. Не вижу смысла обрабатывать.
                  Если команда не поддерживается, то к нам вернется Fault. */
            }

            return ptzSpeed;
        }

        /// <summary>
        /// Maps a direction code to a unit step per axis: x is -1 for left and 1 for right, y is -1
        /// for down and 1 for up, and diagonals set both. A code without a case, such as 0 or 5,
        /// leaves (0, 0).
        /// </summary>
        private static void GetXYFromVector(Int32 vector, out Single x, out Single y)
        {
            x = 0;
            y = 0;
            switch (vector)
            {
            case VectorDownLeft:
                {
                    x = -1;
                    y = -1;
                }
                break;

            case VectorDown:
                {
                    y = -1;
                }
                break;

            case VectorDownRight:
                {
                    x = 1;
                    y = -1;
                }
                break;

            case VectorLeft:
                {
                    x = -1;
                }
                break;

            case VectorRight:
                {
                    x = 1;
                }
                break;

            case VectorUpLeft:
                {
                    x = -1;
                    y = 1;
                }
                break;

            case VectorUp:
                {
                    y = 1;
                }
                break;

            case VectorUpRight:
                {
                    x = 1;
                    y = 1;
                }
                break;
            }
        }

        /// <summary>
        /// Converts velocity-space descriptions to and from JSON in which every double quote is
        /// written as a single quote. It does this through DataContract mirror classes.
        /// </summary>
        internal static class JsonHelper
        {
            internal static OnvifServices.PTZNode ParsePtzNode(String panTiltVelSpace, String zoomVelSpace)
            {
                // Reverses the quote swap applied by SerializeToJSON, so
                // DataContractJsonSerializer receives standard JSON.
                panTiltVelSpace = panTiltVelSpace.Replace('\'', '"');
                zoomVelSpace = zoomVelSpace.Replace('\'', '"');

                OnvifServices.Space2DDescription[] supportedContinuousPanTiltVelocitySpaceArray;
                using (var ms2d = new MemoryStream(Encoding.UTF8.GetBytes(panTiltVelSpace)))
                {
                    // Deserializes into the mirror classes, whose keys are uri, xRange, yRange,
                    // min and max, and then maps each item to the service type.
                    supportedContinuousPanTiltVelocitySpaceArray = ((Space2DDescriptionForSerialization[])new DataContractJsonSerializer(typeof(Space2DDescriptionForSerialization[]))
                        .ReadObject(ms2d))
                        .Select(Convert)
                        .ToArray();

                    // An entry without a uri gets the generic pan/tilt velocity-space URI, so
                    // every pan/tilt space in the built node has one.
                    foreach (var item in supportedContinuousPanTiltVelocitySpaceArray)
                    {
                        if (item.URI == null)
                        {
                            item.URI = "http://www.onvif.org/ver10/tptz/PanTiltSpaces/VelocityGenericSpace";
                        }
                    }
                }

                OnvifServices.Space1DDescription[] supportedContinuousZoomVelocitySpaceArray;
                using (var ms1d = new MemoryStream(Encoding.UTF8.GetBytes(zoomVelSpace)))
                {
                    supportedContinuousZoomVelocitySpaceArray = ((Space1DDescriptionForSerialization[])new DataContractJsonSerializer(typeof(Space1DDescriptionForSerialization[]))
                        .ReadObject(ms1d))
                        .Select(Convert)
                        .ToArray();

                    // Zoom entries without a uri get the generic zoom velocity-space URI.
                    foreach (var item in supportedContinuousZoomVelocitySpaceArray)
                    {
                        if (item.URI == null)
                        {
                            item.URI = "http://www.onvif.org/ver10/tptz/ZoomSpaces/VelocityGenericSpace";
                        }
                    }
                }

                // Only the two continuous velocity spaces are filled, and BuildPTZRequest reads
                // just the first entry of each.
                return new OnvifServices.PTZNode
                {
                    SupportedPTZSpaces = new OnvifServices.PTZSpaces
                    {
                        ContinuousPanTiltVelocitySpace = supportedContinuousPanTiltVelocitySpaceArray,
                        ContinuousZoomVelocitySpace = supportedContinuousZoomVelocitySpaceArray,
                    }
                };
            }

            /// <summary>
            /// Writes the mirror objects and then swaps every double quote for a single quote, the
            /// form ParsePtzNode accepts. Convert writes uri as null, so on reading, ParsePtzNode
            /// fills in the generic URI.
            /// </summary>
            internal static String SerializeToJSON(OnvifServices.Space2DDescription[] value)
            {
                using (var ms = new MemoryStream())
                {
                    new DataContractJsonSerializer(typeof(Space2DDescriptionForSerialization[]))
                        .WriteObject(ms, value.Select(Convert).ToArray());

                    var data = ms.ToArray();
                    return Encoding.UTF8.GetString(data, 0, data.Length).Replace('"', '\'');
                }
            }
            /// <summary>
            /// Zoom-space counterpart of the overload above, with the same quote swap.
            /// </summary>
            public static String SerializeToJSON(OnvifServices.Space1DDescription[] value)
            {
                using (var ms = new MemoryStream())
                {
                    new DataContractJsonSerializer(typeof(Space1DDescriptionForSerialization[])).WriteObject(ms, value.Select(item => Convert(item)).ToArray());
                    var data = ms.ToArray();
                    return Encoding.UTF8.GetString(data, 0, data.Length).Replace('"', '\'');
                }
            }

            public static Space2DDescriptionForSerialization Convert(OnvifServices.Space2DDescription value)
            {
                return new Space2DDescriptionForSerialization
                {
                    URI = null,
                    XRange = Convert(value.XRange),
                    YRange = Convert(value.YRange),
                };
            }

            public static Space1DDescriptionForSerialization Convert(OnvifServices.Space1DDescription value)
            {
                return new Space1DDescriptionForSerialization
                {
                    URI = null,
                    XRange = Convert(value.XRange),
                };
            }

            public static OnvifServices.Space2DDescription Convert(Space2DDescriptionForSerialization value)
            {
                return new OnvifServices.Space2DDescription
                {
                    URI = value.URI,
                    XRange = Convert(value.XRange),
                    YRange = Convert(value.YRange),
                };
            }

            public static OnvifServices.Space1DDescription Convert(Space1DDescriptionForSerialization value)
            {
                return new OnvifServices.Space1DDescription
                {
                    URI = value.URI,
                    XRange = Convert(value.XRange),
                };
            }

            /// <summary>
            /// Min and Max are copied unchanged in both directions, so their values survive a
            /// serialize-and-parse round trip.
            /// </summary>
            private static OnvifServices.FloatRange Convert(FloatRangeForSerialization value)
            {
                return new OnvifServices.FloatRange
                {
                    Max = value.Max,
                    Min = value.Min,
                };
            }

            private static FloatRangeForSerialization Convert(OnvifServices.FloatRange value)
            {
                return new FloatRangeForSerialization
                {
                    Max = value.Max,
                    Min = value.Min,
                };
            }

            /// <summary>
            /// The DataMember names fix the JSON keys. Changing a Name would stop ParsePtzNode from
            /// reading JSON written with the old key.
            /// </summary>
            [DataContract]
            public class Space2DDescriptionForSerialization
            {
                [DataMember(Name = "uri")] public String URI { get; set; }
                [DataMember(Name = "xRange")] public FloatRangeForSerialization XRange { get; set; }
                [DataMember(Name = "yRange")] public FloatRangeForSerialization YRange { get; set; }
            }

            [DataContract]
            public class Space1DDescriptionForSerialization
            {
                [DataMember(Name = "uri")] public String URI { get; set; }
                [DataMember(Name = "xRange")] public FloatRangeForSerialization XRange { get; set; }
            }

            /// <summary>
            /// A min or max missing from the JSON deserializes as 0. A range without max therefore
            /// makes BuildPTZRequest scale every speed on that axis to 0.
            /// </summary>
            [DataContract]
            public class FloatRangeForSerialization
            {
                [DataMember(Name = "min")] public Single Min { get; set; }
                [DataMember(Name = "max")] public Single Max { get; set; }
            }
        }
    }
}
