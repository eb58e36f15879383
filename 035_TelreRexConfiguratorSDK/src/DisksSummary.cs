/*
 * Aggregate disk figures for binding: total and free space in whole GB and three optional buffer
 * sizes. Setters are internal, so only this assembly assigns them, and SetProperty raises
 * PropertyChanged on each change. DisksInfoWatcher zeroes the GB values and nulls the buffer sizes
 * when the server is not usable.
 */
using Catel.Data;

namespace TelreRex.Configurator.SDK
{
    public class DisksSummary : NotifyObject
    {
        private uint _gbTotalSpace;

        public uint GbTotalSpace
        {
            get => _gbTotalSpace;
            internal set => SetProperty(ref _gbTotalSpace, value);
        }

        private uint _gbFreeSpace;
        public uint GbFreeSpace
        {
            get => _gbFreeSpace;
            internal set => SetProperty(ref _gbFreeSpace, value);
        }

        private uint? _limitBufSize;
        public uint? LimitBufSize
        {
            get => _limitBufSize;
            internal set => SetProperty(ref _limitBufSize, value);
        }

        private uint? _curBufSize;
        public uint? CurBufSize
        {
            get => _curBufSize;
            internal set => SetProperty(ref _curBufSize, value);
        }

        private uint? _maxBufSize;
        public uint? MaxBufSize
        {
            get => _maxBufSize;
            internal set => SetProperty(ref _maxBufSize, value);
        }
    }
}
