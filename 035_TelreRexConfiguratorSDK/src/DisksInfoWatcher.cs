/*
 * Polls a server for disk states on a fixed period and mirrors the result into a UI-bound disk
 * list, a summary object, a hot-swap flag and a shared warnings collection. The constructor starts
 * a background loop that waits on a PeriodicTimer; each tick either fetches states and publishes
 * them or, when the server is disconnected or lacks the extended drive info feature, resets
 * everything and ends the loop. ResetTimerAsync stops the loop and starts a new one on the same
 * timer, and that is the only way polling resumes after such an early end. Disk list changes run
 * on the application dispatcher, while the summary and warnings are updated from the polling
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Catel.Collections;
using Catel.Data;
using Catel.IoC;
using Catel.Services;
using Catel.Windows.Threading;
using TelreRex.Configurator.SDK.Models.Servers;
using TelreRex.UICommon.Collections;

namespace TelreRex.Configurator.SDK
{
    public class DisksInfoWatcher : NotifyObject, IDisksInfo
    {
        private bool _canHotSwap;

        public bool CanHotSwap
        {
            get => _canHotSwap;
            private set => SetProperty(ref _canHotSwap, value);
        }

        public DisksSummary Summary { get; }
        public ReadOnlySyncObservableCollection<DiskInfo> Disks { get; }
        
        /// <summary>
        /// Mutable backing list; outside code sees it only through the read-only Disks wrapper,
        /// which shares its SyncRoot.
        /// </summary>
        private readonly AdvancedObservableCollection<DiskInfo> _disks;
        private readonly TelreRexServer _server;
        private readonly TimeSpan _refreshPeriod;
        private readonly DisksStatesReporter _reporter;
        private readonly IDispatcherProviderService _dispatcherProviderService;
        
        /// <summary>
        /// Replaced on every loop start; cancelling it stops only the current loop, while _lifetime
        /// is cancelled on Dispose.
        /// </summary>
        private CancellationTokenSource _timerToken;
        /// <summary>
        /// Created once and reused across loop restarts, so ResetTimerAsync keeps the same period.
        /// </summary>
        private readonly PeriodicTimer _periodicTimer;

        private Task _refreshInfoTask;
        
        private readonly CancellationTokenSource _lifetime;
        /// <summary>
        /// Set to 1 by the first Dispose call; Interlocked.Exchange makes later or concurrent calls
        /// return early.
        /// </summary>
        private int _disposed;

        public DisksInfoWatcher(TelreRexServer server, TimeSpan refreshPeriod, AdvancedObservableCollection<string> warnings)
        {
            _server = server;
            _reporter = new(warnings);
            _refreshPeriod = refreshPeriod;
            _lifetime = new();

            _disks = [];
            Disks = new(_disks, _disks.SyncRoot);

            Summary = new();

            var dependencyResolver = this.GetDependencyResolver();

            // If the resolver yields null, construction stops with ArgumentNullException before
            // the timer is created or polling starts.
            _dispatcherProviderService =
                dependencyResolver.Resolve<IDispatcherProviderService>() ?? throw new ArgumentNullException(nameof(IDispatcherProviderService));

            _periodicTimer = new(refreshPeriod);
            StartRefreshInfoTask();
        }

        public void Dispose()
        {
            if (Interlocked.Exchange(ref _disposed, 1) != 0)
            {
                return;
            }
            
            _lifetime.Cancel();
            // Releases the timer only after the polling loop ends, so the timer is not disposed
            // while it is awaited; the caller is not blocked meanwhile.
            _ = StopRefreshInfoTaskAsync().ContinueWith(_ =>
            {
                _periodicTimer.Dispose();
                _lifetime.Dispose();
            }, TaskScheduler.Default);
        }

        /// <summary>
        /// Awaits the end of the current loop before starting a new one, so two loops never share
        /// _timerToken.
        /// </summary>
        public async Task ResetTimerAsync()
        {
            await StopRefreshInfoTaskAsync().ConfigureAwait(false);
            StartRefreshInfoTask();
        }

        /// <summary>
        /// Cancel wakes the pending WaitForNextTickAsync; the loop swallows the
        /// OperationCanceledException, so the await completes normally. The token source is
        /// disposed only afterwards, because the loop links it into each request's token.
        /// </summary>
        private async Task StopRefreshInfoTaskAsync()
        {
            _timerToken.Cancel();
            await _refreshInfoTask.ConfigureAwait(false);
            _timerToken.Dispose();
        }

        private void StartRefreshInfoTask()
        {
            _timerToken = new();
            
            _refreshInfoTask = Task.Run(RefreshInfoAsync);
        }

        private async Task RefreshInfoAsync()
        {
            try
            {
                // Throws OperationCanceledException once _timerToken is cancelled, which the outer
                // catch absorbs; it returns false if the timer has been disposed, which also ends
                // the loop.
                while (await _periodicTimer.WaitForNextTickAsync(_timerToken.Token))
                {
                    var dispatcher = (System.Windows.Threading.Dispatcher)_dispatcherProviderService
                        .GetApplicationDispatcher();

                    // Here the summary is reset to zero totals and null buffer sizes, and the
                    // return ends this loop, not just this tick.
                    if (!_server.IsConnected || !TelreRexServerFeatures.ExtendedDriveInfo(_server.Version))
                    {
                        if (_disks.Count > 0)
                        {
                            dispatcher.InvokeIfRequired(_disks.Clear);
                        }

                        Summary.GbTotalSpace = 0;
                        Summary.GbFreeSpace = 0;
                        Summary.CurBufSize = null;
                        Summary.LimitBufSize = null;
                        Summary.MaxBufSize = null;
                        CanHotSwap = false;
                        _reporter.Clear();

                        return;
                    }

                    DisksStates disks;
                    // Each request is limited to one refresh period and is also cancelled by
                    // Dispose or by a loop stop; both token sources are disposed when the request
                    // returns.
                    using (CancellationTokenSource
                           timeoutToken = new(_refreshPeriod),
                           combinedToken = CancellationTokenSource.CreateLinkedTokenSource(
                               timeoutToken.Token,
                               _lifetime.Token,
                               _timerToken.Token))
                    {
                        try
                        {
                            disks = await _server.GetDisksStatesAsync(combinedToken.Token).ConfigureAwait(false);
                        }
                        catch (Exception)
                        {
                            // Any failure, timeout included, skips this tick without changing
                            // the displayed state; polling goes on at the next tick.
                            continue;
                        }
                    }

                    Summary.CurBufSize = disks.Summary.CurBufSize;
                    Summary.LimitBufSize = disks.Summary.LimitBufSize;
                    Summary.MaxBufSize = disks.Summary.MaxBufSize;
                    // The sum is taken over doubles and truncated once, so it can exceed the sum
                    // of per-disk GbTotalSpace values: two disks of 1500 MiB show 1 GB each, but
                    // here they give about 3.15, so 3.
                    Summary.GbTotalSpace = (uint)disks.Disks.Sum(x => x.TotalSpace * DiskInfo.MibToGbRatio);
                    Summary.GbFreeSpace = (uint)disks.Disks.Sum(x => x.FreeSpace * DiskInfo.MibToGbRatio);
                    // Hot swap is offered only when the server reports at least one hot-swap drive
                    // and its model feature maps to a case id of zero or more.
                    CanHotSwap = _server.Settings.HotSwapDrivesCount > 0
                                 && HotSwapService.CalcCaseId(_server.Settings.ModelFeature) >= 0;
                    // Disabled disks are reported by model name, overflow is checked only for
                    // enabled disks, and the no-disks warning follows an empty state list.
                    _reporter.ReportDisabled(disks.Disks.Where(d => !d.IsEnabled).Select(d => d.Model).ToArray());
                    _reporter.ReportOverflow(disks.Disks.Where(d => d.IsEnabled && IsOverflow(d)).Select(d => d.Model).ToArray());
                    _reporter.ReportNoDisks(disks.Disks.Count == 0);

                    // The states are captured in the closure; the list is cleared and refilled in
                    // Index order within one dispatcher call.
                    dispatcher.InvokeIfRequired(() =>
                    {
                        _disks.Clear();

                        var disksInfo = disks.Disks
                            .Select(x => new DiskInfo(x))
                            .OrderBy(x => x.Index)
                            .ToArray();

                        _disks.AddRange(disksInfo);
                    });
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// True when both buffer values are present and the current fill exceeds 75 percent of the
        /// size: with BufferSize 1000, 751 is an overflow and 750 is not; a missing value means no
        /// overflow.
        /// </summary>
        internal static bool IsOverflow(DiskState disk)
        {
            return disk.BufferCurrentValue.HasValue
                   && disk.BufferSize.HasValue
                   && (float)disk.BufferCurrentValue.Value > disk.BufferSize.Value * 0.75f;
        }

        /// <summary>
        /// Remembers the warning texts it last reported for disabled and overflowed disks, so each
        /// report adds only new texts and removes only those that no longer apply.
        /// </summary>
        private sealed class DisksStatesReporter
        {
            private readonly AdvancedObservableCollection<string> _warnings;

            private IReadOnlyList<string> _reportedDisabled = Array.Empty<string>();
            private IReadOnlyList<string> _reportedOverflow = Array.Empty<string>();

            public DisksStatesReporter(AdvancedObservableCollection<string> warnings)
            {
                _warnings = warnings;
            }

            /// <summary>
            /// Empties the whole shared warnings collection, including entries this reporter did
            /// not add, then forgets what it reported so the next reports start from scratch.
            /// </summary>
            public void Clear()
            {
                lock (_warnings.SyncRoot)
                {
                    if (_warnings.Count > 0)
                    {
                        _warnings.Clear();
                    }
                }

                _reportedDisabled = Array.Empty<string>();
                _reportedOverflow = Array.Empty<string>();
            }

            public void ReportDisabled(IReadOnlyList<string> disabledDisks)
            {
                // A null or empty model is shown with the NoData text. Two disks with the same
                // model give identical texts, and Except keeps only distinct values, so one
                // warning covers both.
                var statesDisabled = disabledDisks
                    .Select(d => string.Format(Localization.DiskIsDisableWarningMessage,
                        string.IsNullOrEmpty(d) ? Localization.NoData : d))
                    .ToArray();
                
                var newDisabled = statesDisabled
                    .Except(_reportedDisabled)
                    .ToArray();
                
                var resolved = _reportedDisabled
                    .Except(statesDisabled)
                    .ToArray();

                if (newDisabled.Length > 0)
                {
                    _warnings.AddItems(newDisabled);
                }

                if (resolved.Length > 0)
                {
                    _warnings.RemoveItems(resolved);
                }

                _reportedDisabled = statesDisabled;
            }
            
            public void ReportOverflow(IReadOnlyList<string> overflowedDisks)
            {
                var statesOverflowed = overflowedDisks
                    .Select(d => string.Format(Localization.DiskIsOverflowWarningMessage,
                        string.IsNullOrEmpty(d) ? Localization.NoData : d))
                    .ToArray();
                
                var newOverflowed = statesOverflowed
                    .Except(_reportedOverflow)
                    .ToArray();
                
                var resolved = _reportedOverflow
                    .Except(statesOverflowed)
                    .ToArray();

                if (newOverflowed.Length > 0)
                {
                    _warnings.AddItems(newOverflowed);
                }

                if (resolved.Length > 0)
                {
                    _warnings.RemoveItems(resolved);
                }

                _reportedOverflow = statesOverflowed;
            }

            /// <summary>
            /// Compares the flag with whether the message is already in the collection and adds or
            /// removes it only on a mismatch; repeated calls with the same flag change nothing.
            /// </summary>
            public void ReportNoDisks(bool disksAmountZero)
            {
                var isReported = _warnings.Contains(Localization.NoDisksWarningMessage);
                if (isReported == disksAmountZero)
                {
                    return;
                }

                string[] data = [Localization.NoDisksWarningMessage];
                if (disksAmountZero)
                {
                    _warnings.AddItems(data);
                }
                else
                {
                    _warnings.RemoveItems(data);
                }
            }
        }
    }
}
