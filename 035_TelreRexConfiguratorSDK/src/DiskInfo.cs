/*
 * Holds the state of one disk, copied field by field from a DiskState in the constructor. Every
 * setter is private and only the constructor assigns them, so the values stay fixed after
 * construction even though each assignment goes through SetProperty. Sizes arrive in MiB and are
 * also exposed in whole GB through a shared ratio. The four addressing bytes are packed into a
 * single integer key.
 */
using System;
using Catel.Data;

namespace TelreRex.Configurator.SDK
{
    public class DiskInfo : NotifyObject
    {
        /// <summary>
        /// Multiplier from MiB to GB, also used by DisksInfoWatcher for its totals; for example
        /// 1,000,000 MiB times this ratio is about 1048.58, which the GB properties truncate to
        /// 1048.
        /// </summary>
        public const double MibToGbRatio = 0.0010485759999999998;
        
        /// <summary>
        /// Assigned once in the constructor from Host, ID, Lun and Channel; see the packing there.
        /// </summary>
        public int Descriptor { get; }

        private int _index;

        /// <summary>
        /// Sort key: DisksInfoWatcher orders the displayed disks by this value.
        /// </summary>
        public int Index
        {
            get => _index;
            private set => SetProperty(ref _index, value);
        }

        public byte Host { get; }

        public byte ID { get; }

        public byte Lun { get; }

        public byte Channel { get; }

        private bool _isEnabled;

        public bool IsEnabled
        {
            get => _isEnabled;
            private set => SetProperty(ref _isEnabled, value);
        }

        private bool _isStopped;

        public bool IsStopped
        {
            get => _isStopped;
            private set => SetProperty(ref _isStopped, value);
        }

        private bool _isRemovable;
        public bool IsRemovable
        {
            get => _isRemovable;
            private set => SetProperty(ref _isRemovable, value);
        }

        private ProgressState _formatting;

        public ProgressState Formatting
        {
            get => _formatting;
            private set => SetProperty(ref _formatting, value);
        }

        private bool _checking;

        public bool Checking
        {
            get => _checking;
            private set => SetProperty(ref _checking, value);
        }

        private int _checkCounter;

        public int CheckCounter
        {
            get => _checkCounter;
            private set => SetProperty(ref _checkCounter, value);
        }

        private string _model;

        public string Model
        {
            get => _model;
            private set => SetProperty(ref _model, value);
        }

        private FileSystemType _fileSystem;

        public FileSystemType FileSystem
        {
            get => _fileSystem;
            private set => SetProperty(ref _fileSystem, value);
        }

        private uint _mibTotalSpace;

        public uint MibTotalSpace
        {
            get => _mibTotalSpace;
            private set => SetProperty(ref _mibTotalSpace, value);
        }

        private uint _mibFreeSpace;

        public uint MibFreeSpace
        {
            get => _mibFreeSpace;
            private set => SetProperty(ref _mibFreeSpace, value);
        }

        /// <summary>
        /// Computed on each read and truncated toward zero, not rounded: 1500 MiB gives about 1.57
        /// and reports 1. It raises no change notification of its own, which is sound only because
        /// MibTotalSpace is set once.
        /// </summary>
        public uint GbTotalSpace => (uint)(MibTotalSpace * MibToGbRatio);

        /// <summary>
        /// Same truncation as GbTotalSpace, applied to the free space.
        /// </summary>
        public uint GbFreeSpace => (uint)(MibFreeSpace * MibToGbRatio);

        private uint? _droppedFrames;

        public uint? DroppedFrames
        {
            get => _droppedFrames;
            private set => SetProperty(ref _droppedFrames, value);
        }

        private uint? _bufferSize;

        public uint? BufferSize
        {
            get => _bufferSize;
            private set => SetProperty(ref _bufferSize, value);
        }

        private uint? _bufferCurrentValue;

        public uint? BufferCurrentValue
        {
            get => _bufferCurrentValue;
            private set => SetProperty(ref _bufferCurrentValue, value);
        }

        private uint? _bufferHighestValue;

        public uint? BufferHighestValue
        {
            get => _bufferHighestValue;
            private set => SetProperty(ref _bufferHighestValue, value);
        }

        private byte? _controllerIndex;

        public byte? ControllerIndex
        {
            get => _controllerIndex;
            private set => SetProperty(ref _controllerIndex, value);
        }

        private byte? _slotIndex;

        public byte? SlotIndex
        {
            get => _slotIndex;
            private set => SetProperty(ref _slotIndex, value);
        }

        private byte? _currentTemperature;

        public byte? CurrentTemperature
        {
            get => _currentTemperature;
            private set => SetProperty(ref _currentTemperature, value);
        }

        private byte? _maxTemperature;

        public byte? MaxTemperature
        {
            get => _maxTemperature;
            private set => SetProperty(ref _maxTemperature, value);
        }

        public DiskInfo(DiskState diskState)
        {
            Host = diskState.Host;
            ID = diskState.ID;
            Lun = diskState.Lun;
            Channel = diskState.Channel;

            // Packs the four bytes into one int in machine byte order; on a little-endian machine
            // Host is the lowest byte, so Host 1, ID 2, Lun 0, Channel 0 gives 0x0201, that is
            // 513. Two disks with the same four bytes get the same Descriptor.
            Descriptor = BitConverter.ToInt32(new[] { Host, ID, Lun, Channel });
            
            Index = diskState.Index;
            IsEnabled = diskState.IsEnabled;
            IsStopped = diskState.IsStopped;
            IsRemovable = diskState.IsRemovable;
            Formatting = diskState.Formatting;
            Checking = diskState.Checking;
            CheckCounter = diskState.ChecksCounter;
            Model = diskState.Model;
            FileSystem = diskState.FileSystem;
            // TotalSpace and FreeSpace go into the MiB-named properties, from which the GB values
            // are derived.
            MibTotalSpace = diskState.TotalSpace;
            MibFreeSpace = diskState.FreeSpace;
            DroppedFrames = diskState.DroppedFrames;
            BufferSize = diskState.BufferSize;
            BufferCurrentValue = diskState.BufferCurrentValue;
            BufferHighestValue = diskState.BufferHighestValue;
            ControllerIndex = diskState.ControllerIndex;
            SlotIndex = diskState.SlotIndex;
            CurrentTemperature = diskState.CurrentTemperature;
            MaxTemperature = diskState.MaxTemperature;
        }
    }
}
