/*
 * Decodes archive list packets into StorageItemRecord arrays, each a time span with per-camera
 * masks. GetDays and GetRecords choose a slice size and parser by packet type, returning an empty
 * list for any other type; FillDays and FillStorageRecords cut the payload into equal slices and
 * parse each, with isDate true for days, so the first number is a day index, and false for
 * records, where it is a time index. Equality uses the times and all five masks.
 */
using System;
using System.Collections.Generic;
using TelreRex.Utils;

namespace TelreRex.Archive {
	internal sealed class StorageItemRecord {
		public DateTime BeginTime { get; }
		public DateTime EndTime { get; }
		public TimeSpan Duration { get { return EndTime.Subtract(BeginTime); } }

		public TelreRexMask AlarmMask { get; }
		public TelreRexMask MotionMask { get; }
		public TelreRexMask RecordMask { get; }
		public TelreRexMask AudioMask { get; }
		public MiscMask MiscMask { get; }

		internal int TimeOffset { get; }

		public StorageItemRecord(DateTime beginTime, DateTime endTime, TelreRexMask alarmmask, TelreRexMask motionmask, TelreRexMask recordmask, TelreRexMask audiomask, MiscMask miscmask, int timeOffset) {

			// Both ends move by the same timeOffset seconds, so Duration is unchanged; every
			// parser here passes 0.
			this.BeginTime = beginTime.AddSeconds(timeOffset);
			this.EndTime = endTime.AddSeconds(timeOffset);

			this.AlarmMask = alarmmask;
			this.MotionMask = motionmask;
			this.RecordMask = recordmask;
			this.AudioMask = audiomask;
			this.MiscMask = miscmask;
			this.TimeOffset = timeOffset;
		}

		/// <summary>
		/// Layout: 4-byte start index, a 4-byte end index only in a 57-byte record slice, then
		/// record, alarm and audio masks of four UInt32 each, then a misc byte: 4+48+1 = 53 for a
		/// day, 57 for a record. Arguments evaluate left to right, so the words keep their wire
		/// order.
		/// </summary>
		static StorageItemRecord FromBytes128Cams(ArraySegment<byte> record, bool isDate) {
			var reader = new BytesReader(record);
			var uint32 = reader.ReadUInt32();

			uint lastTime;
			if (record.Count >= 57)
				lastTime = reader.ReadUInt32();
			else
				lastTime = uint32;

			var recordMask = TelreRexMask.Create(reader.ReadUInt32(), reader.ReadUInt32(), reader.ReadUInt32(), reader.ReadUInt32());
			var alarmMask = TelreRexMask.Create(reader.ReadUInt32(), reader.ReadUInt32(), reader.ReadUInt32(), reader.ReadUInt32());
			var audioMask = TelreRexMask.Create(reader.ReadUInt32(), reader.ReadUInt32(), reader.ReadUInt32(), reader.ReadUInt32());
			var miscMask = (MiscMask)reader.ReadByte();
			var motionMask = TelreRexMask.Create(0, 0, 0, 0); // в таком формате информации нет
			var beginTime = isDate ? TimeConverter.DayIndexToDate(uint32) : TimeConverter.TimeIndexToTime(uint32);
			// A day ends at its last second, begin plus one day minus one second, e.g. 00:00:00
			// gives 23:59:59.
			var endTime = isDate ? beginTime.AddDays(1).Subtract(TimeSpan.FromSeconds(1)) : TimeConverter.TimeIndexToTime(lastTime);
			return new StorageItemRecord(beginTime, endTime, alarmMask, motionMask, recordMask, audioMask, miscMask, 0);
		}

		/// <summary>
		/// Same layout with one UInt32 per mask: 4+12+1 = 17 bytes for a day, 21 with the end index
		/// for a record.
		/// </summary>
		static StorageItemRecord FromBytes32Cams(ArraySegment<byte> record, bool isDate) {
			var reader = new BytesReader(record);
			var uint32 = reader.ReadUInt32();

			uint lastTime;
			if (record.Count >= 21)
				lastTime = reader.ReadUInt32();
			else
				lastTime = uint32;

			var recordMask = TelreRexMask.Create(reader.ReadUInt32());
			var alarmMask = TelreRexMask.Create(reader.ReadUInt32());
			var audioMask = TelreRexMask.Create(reader.ReadUInt32());
			var miscMask = (MiscMask)reader.ReadByte();
			var motionMask = TelreRexMask.Create(0u);
			var beginTime = isDate ? TimeConverter.DayIndexToDate(uint32) : TimeConverter.TimeIndexToTime(uint32);
			var endTime = isDate ? beginTime.AddDays(1).Subtract(TimeSpan.FromSeconds(1)) : TimeConverter.TimeIndexToTime(lastTime);
			return new StorageItemRecord(beginTime, endTime, alarmMask, motionMask, recordMask, audioMask, miscMask, 0);
		}

		/// <summary>
		/// Different field order: start index, alarm and motion masks as UInt16, record mask and
		/// misc byte from 11 bytes, audio UInt16 from 13 bytes; 4+2+2+2+1+2 = 13, the size both
		/// list methods pass. Unlike the other forms it reads a motion mask but no end index.
		/// </summary>
		static StorageItemRecord FromBytes16Cams(ArraySegment<byte> record, bool isDate) {
			var reader = new BytesReader(record);
			var uint32 = reader.ReadUInt32();
			var alarmMask = TelreRexMask.Create(reader.ReadUInt16());
			var motionMask = TelreRexMask.Create(reader.ReadUInt16());
			TelreRexMask recordMask;
			MiscMask miscMask;
			if (record.Count >= 11) {
				recordMask = TelreRexMask.Create(reader.ReadUInt16());
				miscMask = (MiscMask)reader.ReadByte();
			}
			else {
				recordMask = TelreRexMask.Create(0xFFFF);
				miscMask = MiscMask.MotherboardAudio1 | MiscMask.MotherboardAudio2;
			}

			var audioMask = record.Count >= 13 ? TelreRexMask.Create(reader.ReadUInt16()) : TelreRexMask.Create(0);
			// The end index is the start plus 60 * 5 = 300, e.g. start 1000 gives end 1300, before
			// conversion.
			var lastTime = uint32 + 60 * 5;
			var beginTime = isDate ? TimeConverter.DayIndexToDate(uint32) : TimeConverter.TimeIndexToTime(uint32);
			var endTime = isDate ? beginTime.AddDays(1).Subtract(TimeSpan.FromSeconds(1)) : TimeConverter.TimeIndexToTime(lastTime);
			return new StorageItemRecord(beginTime, endTime, alarmMask, motionMask, recordMask, audioMask, miscMask, 0);
		}

		/// <summary>
		/// TimeOffset takes no part here or in GetHashCode, so records differing only in it are
		/// equal.
		/// </summary>
		bool Equals(StorageItemRecord other)
			=> !(other is null) &&
			BeginTime == other.BeginTime &&
			EndTime == other.EndTime &&
			AlarmMask == other.AlarmMask &&
			MotionMask == other.MotionMask &&
			RecordMask == other.RecordMask &&
			MiscMask == other.MiscMask &&
			AudioMask == other.AudioMask;

		public override bool Equals(object obj) {
			if (obj == null)
				return false;
			if (ReferenceEquals(this, obj))
				return true;
			return obj is StorageItemRecord && Equals((StorageItemRecord)obj);
		}

		public override int GetHashCode() {
			unchecked {
				var hashCode = BeginTime.GetHashCode();
				hashCode = hashCode * 397 ^ EndTime.GetHashCode();
				hashCode = hashCode * 397 ^ AlarmMask.GetHashCode();
				hashCode = hashCode * 397 ^ MotionMask.GetHashCode();
				hashCode = hashCode * 397 ^ RecordMask.GetHashCode();
				hashCode = hashCode * 397 ^ MiscMask.GetHashCode();
				hashCode = hashCode * 397 ^ AudioMask.GetHashCode();
				return hashCode;
			}
		}

		/// <summary>
		/// A null left side equals only a null right side; otherwise Equals returns false for a
		/// null right side.
		/// </summary>
		public static bool operator ==(StorageItemRecord record1, StorageItemRecord record2)
			=> record1 switch { null => record2 is null, _ => record1.Equals(record2) };
		public static bool operator !=(StorageItemRecord record1, StorageItemRecord record2)
			=> !(record1 == record2);

		public static IReadOnlyList<StorageItemRecord> GetDays(PacketType packetType, byte[] data) => packetType switch {
			PacketType.DaysList => FillDays(data, 13, FromBytes16Cams),
			PacketType.DaysList2 => FillDays(data, 17, FromBytes32Cams),
			PacketType.DaysList3 => FillDays(data, 53, FromBytes128Cams),
			_ => Array.Empty<StorageItemRecord>()
		};

		static IReadOnlyList<StorageItemRecord> FillDays(byte[] data, int size, Func<ArraySegment<byte>, bool, StorageItemRecord> parser) {
			// Integer division drops a trailing partial slice: 30 bytes of size 13 give two
			// records, ignoring 4 bytes; an empty payload gives an empty array.
			var result = new StorageItemRecord[data.Length / size];
			for (var i = 0; i < result.Length; i++) {
				result[i] = parser(new ArraySegment<byte>(data, i * size, size), true);
			}

			return result;
		}

		public static IReadOnlyList<StorageItemRecord> GetRecords(PacketType packetType, byte[] data) => packetType switch {
			PacketType.DayList => FillStorageRecords(data, 13, FromBytes16Cams),
			PacketType.DayList2 => FillStorageRecords(data, 21, FromBytes32Cams),
			PacketType.DayList3 => FillStorageRecords(data, 57, FromBytes128Cams),
			_ => Array.Empty<StorageItemRecord>()
		};

		static IReadOnlyList<StorageItemRecord> FillStorageRecords(byte[] data, int size, Func<ArraySegment<byte>, bool, StorageItemRecord> parser) {
			var result = new StorageItemRecord[data.Length / size];
			for (var i = 0; i < result.Length; i++) {
				result[i] = parser(new ArraySegment<byte>(data, i * size, size), false);
			}

			return result;
		}
	}
}
