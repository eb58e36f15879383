using System.Globalization;
using TelreRex.Archive;
using TelreRex.Utils;

namespace TelreRex.Messaging;

/// <summary>
/// Reads an archive file name, "begin_end_record_alarm_audio" (time indexes in decimal, channel
/// masks of 32 bits in hex), into the record it holds; missing masks are empty.
/// </summary>
internal static class ManagedDescriptor
{
	public static StorageItemRecord FromFilename(string fileName)
	{
		var parts = Path.GetFileNameWithoutExtension(fileName.Trim()).Split('_');
		var begin = TimeConverter.TimeIndexToTime(uint.Parse(parts[0], CultureInfo.InvariantCulture));
		var end = TimeConverter.TimeIndexToTime(uint.Parse(parts[1], CultureInfo.InvariantCulture));
		return new StorageItemRecord(begin, end, Mask(parts, 3), TelreRexMask.Create(0u), Mask(parts, 2), Mask(parts, 4), MiscMask.None, 0);
	}

	private static TelreRexMask Mask(string[] parts, int index)
		=> TelreRexMask.Create(parts.Length > index ? uint.Parse(parts[index], NumberStyles.HexNumber, CultureInfo.InvariantCulture) : 0u);
}
