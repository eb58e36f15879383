/*
 * Tracks the disk state a server reports and lets callers await the next report. The observer
 * requests disk info whenever the server becomes connected and on every GetDisksStatesAsync call;
 * UpdateState, when called with a report, builds a new snapshot of DiskState objects plus a
 * summary and completes the pending waiter. Concurrent callers share one pending
 * TaskCompletionSource guarded by a lock, so cancellation by the first caller's token cancels the
 * task for all of them. A disk whose report has no model keeps the model from the previous
 * snapshot, matched by host, ID, LUN and channel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Messaging;

namespace TelreRex
{
    public class DisksStates
    {
        public DisksSummary Summary { get; }
        public IReadOnlyList<DiskState> Disks { get; }
        public DisksStates(IReadOnlyList<DiskState> disks, DisksSummary summary)
        {
            Disks = disks;
            Summary = summary;
        }
    }

    public class DisksSummary
    {
        public uint? LimitBufSize { get; }
        public uint? CurBufSize { get; }
        public uint? MaxBufSize { get; }
        internal DisksSummary(DiskInfo diskInfo)
        {
            LimitBufSize = diskInfo.LimitBufSize;
            CurBufSize = diskInfo.CurBufSize;
            MaxBufSize = diskInfo.MaxBufSize;
        }
    }

    public class DiskState
    {
        /// <summary>
        /// Backing fields let the constructor turn a reported zero into null after assignment.
        /// </summary>
        private readonly byte? _controllerIndex;
        private readonly byte? _slotIndex;

        public int Descriptor { get; }
        public int Index { get; }
        public byte Host { get; }
        public byte ID { get; }
        public byte Lun { get; }
        public byte Channel { get; }
        public bool IsEnabled { get; }
        public bool IsStopped { get; }
        public bool IsRemovable { get; }
        public ProgressState Formatting { get; }
        public bool Checking { get; }
        public byte ChecksCounter { get; }
        public string Model { get; }
        public FileSystemType FileSystem { get; }
        public uint TotalSpace { get; }
        public uint FreeSpace { get; }

        public uint? DroppedFrames { get; }
        public uint? BufferSize { get; }
        public uint? BufferCurrentValue { get; }
        public uint? BufferHighestValue { get; }
        public byte? ControllerIndex => _controllerIndex;
        public byte? SlotIndex => _slotIndex;
        public byte? CurrentTemperature { get; }
        public byte? MaxTemperature { get; }

        /// <summary>
        /// lastDisksState is null for the first report; Model fallback is then skipped.
        /// </summary>
        internal DiskState(DiskInfo diskInfo, IReadOnlyList<DiskState> lastDisksState)
        {
            // Same mapping as the static Convert: 0 is not started, negative is in progress,
            // positive is done.
            ProgressState Convert(sbyte value)
            {
                if (value == 0)
                {
                    return ProgressState.NotStarted;
                }
                if (value < 0)
                {
                    return ProgressState.InProgress;
                }
                return ProgressState.Done;
            }

            Index = diskInfo.Index;
            Host = diskInfo.HostNo;
            ID = diskInfo.ID;
            Lun = diskInfo.Lun;
            Channel = diskInfo.Channel;
            var b = new byte[] {Host, ID, Lun, Channel};
            // Packs the four address bytes into one int in platform byte order; on little-endian,
            // Host 1, ID 2, Lun 0, Channel 0 gives 1 + 2 * 256 = 513.
            Descriptor = BitConverter.ToInt32(b, 0);
            IsEnabled = diskInfo.Enabled != 0;
            IsStopped = diskInfo.Stopped != 0;
            IsRemovable = diskInfo.IsRemovable != 0;
            Formatting = Convert(diskInfo.WasFormatted);
            // The sign of WasChecked marks a check in progress and its magnitude is the counter:
            // -3 gives Checking true and ChecksCounter 3.
            Checking = diskInfo.WasChecked < 0;
            ChecksCounter = (byte) Math.Abs(diskInfo.WasChecked);
            Model = diskInfo.Model;
            FileSystem = diskInfo.Type;
            TotalSpace = diskInfo.TotalSpace;
            FreeSpace = diskInfo.FreeSpace;
            DroppedFrames = diskInfo.DroppedFrames;
            BufferSize = diskInfo.LimitBufSize;
            BufferCurrentValue = diskInfo.CurBufSize;
            BufferHighestValue = diskInfo.MaxBufSize;

            _controllerIndex = diskInfo.ControllerIndex;
            _slotIndex = diskInfo.SlotIndex;
            // Zero controller or slot indexes are treated as not reported.
            if (ControllerIndex.HasValue && ControllerIndex.Value == 0)
            {
                _controllerIndex = null;
            }
            if (SlotIndex.HasValue && SlotIndex.Value == 0)
            {
                _slotIndex = null;
            }
            CurrentTemperature = diskInfo.CurrentTemperature;
            MaxTemperature = diskInfo.MaxTemperature;
            if (string.IsNullOrEmpty(Model))
            {
                // With no earlier disk at the same address, Model ends up as an empty string
                // rather than null.
                Model = lastDisksState?.FirstOrDefault(d => d.Host == Host && d.ID == ID && d.Lun == Lun && d.Channel == Channel)?.Model ?? string.Empty;
            }
        }

        /// <summary>
        /// Static form of the same mapping for callers outside this constructor.
        /// </summary>
        internal static ProgressState Convert(sbyte value)
        {
            if (value == 0)
            {
                return ProgressState.NotStarted;
            }
            if (value < 0)
            {
                return ProgressState.InProgress;
            }
            return ProgressState.Done;
        }
    }

    internal class DisksStateObserver 
    {
        /// <summary>
        /// Replaced whole on each update; read only for the Model fallback and for completing
        /// waiters.
        /// </summary>
        private DisksStates _lastState;
        private readonly TelreRexServer _server;
        private readonly object _diskStatesTaskSyncRoot = new object();
        /// <summary>
        /// At most one pending request at a time; it is shared by all callers until the next
        /// UpdateState or a cancellation clears it.
        /// </summary>
        private TaskCompletionSource<DisksStates> _diskStatesTask;
        private CancellationTokenRegistration _diskStatesCancellationRegistration;

        public DisksStateObserver(TelreRexServer server)
        {
            _server = server;
            _server.PropertyChanged += ServerOnPropertyChanged;
        }

        private void ServerOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Refreshes disk state each time the server becomes connected.
            if (args.PropertyName == nameof(_server.IsConnected) && _server.IsConnected)
            {
                _server.SendRequest(new GetDiskInfoCommand());
            }
        }

        public void UpdateState(DiskInfo summary, IReadOnlyList<DiskInfo> disks)
        {
            // The snapshot is built before the lock, so it is ready before any waiter is taken.
            _lastState = new DisksStates(
                disks.Select(d => new DiskState(d, _lastState?.Disks)).ToArray(),
                new DisksSummary(summary)
            );
            TaskCompletionSource<DisksStates> tcs = null;
            CancellationTokenRegistration? cr = null;
            // The waiter is detached under the lock and completed outside it, so continuations do
            // not run while the lock is held.
            lock (_diskStatesTaskSyncRoot)
            {
                if (_diskStatesTask != null)
                {
                    tcs = _diskStatesTask;
                    _diskStatesTask = null;
                    cr = _diskStatesCancellationRegistration;
                }
            }
            // Disposing the registration drops the cancellation callback from the first caller's
            // token.
            cr?.Dispose();
            tcs?.TrySetResult(_lastState);
        }

        public Task<DisksStates> GetDisksStatesAsync(CancellationToken cancellationToken)
        {
            // Servers whose version lacks extended drive info get NotSupportedException.
            if (!TelreRexServerFeatures.ExtendedDriveInfo(_server.Version))
            {
                throw new NotSupportedException();
            }
            Task<DisksStates> task;
            lock (_diskStatesTaskSyncRoot)
            {
                // Only the first caller's token is registered; tokens of callers that join an
                // existing wait are not observed.
                if (_diskStatesTask == null)
                {
                    _diskStatesTask = new TaskCompletionSource<DisksStates>();
                    task = _diskStatesTask.Task;
                    // If the token is already cancelled, Register runs the callback at once on
                    // this thread; the lock is re-entrant, so the task returned is already
                    // cancelled.
                    _diskStatesCancellationRegistration = cancellationToken.Register(() =>
                    {
                        lock (_diskStatesTaskSyncRoot)
                        {
                            if (_diskStatesTask == null)
                            {
                                return;
                            }
                            _diskStatesTask.TrySetCanceled();
                            _diskStatesTask = null;
                        }
                        _diskStatesCancellationRegistration.Dispose();
                    });
                }
                else
                {
                    task = _diskStatesTask.Task;
                }
            }
            // A request is sent on every call, even when joining an existing wait.
            _server.SendRequest(new GetDiskInfoCommand());
            return task;
        }
    }
}
