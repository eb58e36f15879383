/*
 * Plain settable record describing one disk: identification, state flags, space figures and
 * optional buffer, slot and temperature readings. It holds no logic, and the code that builds it
 * decides which values are filled.
 */
using System;

namespace TelreRex;

class DiskInfo
{
    public int Index { get; set; }
    public int Size { get; set; }
    public byte HostNo { get; set; }
    public byte ID { get; set; }
    public byte Lun { get; set; }
    public byte Channel { get; set; }
    public byte Enabled { get; set; }

    public FileSystemType Type { get; set; }
        
    public byte Stopped { get; set; }
    public byte IsRemovable { get; set; }
    public sbyte WasFormatted { get; set; }
    public sbyte WasChecked { get; set; }
    public sbyte SMARTStatus { get; set; }
    public uint TotalSpace { get; set; }
    public uint FreeSpace { get; set; }
    /// <summary>
    /// Nullable members stay null when a value was not supplied, so readers can tell an absent
    /// reading from a zero.
    /// </summary>
    public string? Model { get; set; }
    public uint? DroppedFrames { get; set; }
    public uint? LimitBufSize { get; set; }
    public uint? CurBufSize { get; set; }
    public uint? MaxBufSize { get; set; }
    public byte? ControllerIndex { get; set; }
    public byte? SlotIndex { get; set; }

    public byte? CurrentTemperature { get; set; }
    public byte? MaxTemperature { get; set; }
}
