/*
 * Encodes firmware license lists into a compact binary form with a SHA-256 digest appended, and
 * decodes them back. Each program body holds a ushort count of four-byte key/value entries, then a
 * ushort count of two-byte entries for pairs whose parts each fit in a byte. The multi-program
 * form adds a leading ushort program count and a ushort program number before each body. Decoding
 * goes through the nested Reader, which tracks how many bytes were requested and tells the
 * reporter when input runs short. The parsed result is then re-encoded and hashed, and that digest
 * must equal the 32 bytes that follow the body.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace TelreRex.Guardant.Domain;

public static class UniversalLicenseSerializer
{
	/// <summary>
	/// The digest covers only the body written so far and is appended to it, so the output is the
	/// body followed by 32 hash bytes.
	/// </summary>
	public static byte[] Serialize(FirmwareData program)
	{
		using var ms = new MemoryStream();
		using var writer = new BinaryWriter(ms);

		SerializeInternal(program, writer);

		writer.Write(CalcHash(ms.ToArray()));
		return ms.ToArray();
	}

	/// <summary>
	/// The hashed body here begins with the program count.
	/// </summary>
	public static byte[] Serialize(IReadOnlyList<FirmwareData> programs)
	{
		using var ms = new MemoryStream();
		using var writer = new BinaryWriter(ms);

		SerializeInternal(programs, writer);

		writer.Write(CalcHash(ms.ToArray()));
		return ms.ToArray();
	}

	public static bool TryDeserialize(byte[] licenseBytes, DongleId dongleId, ProgramNumber programType,
		[NotNullWhen(true)] out FirmwareData? programLicense, ILicenseSerializerReporter reporter)
	{
		// This form stores no program number, so the caller supplies it through programType.
		using var reader = new Reader(dongleId, licenseBytes);
		if (!TryDeserializeInternal(reader, programType, out programLicense, reporter))
			return false;

		using var ms = new MemoryStream();
		using var writer = new BinaryWriter(ms);
		// The digest is computed over a re-encoding of the parsed data, so only input laid out
		// exactly as SerializeInternal writes it passes. For example, a four-byte entry with key 5
		// and value 1 would be re-encoded as a two-byte entry, and the digests would differ.
		SerializeInternal(programLicense, writer);

		return CheckHash(ms.ToArray(), reader, dongleId, reporter);
	}

	public static bool TryDeserialize(byte[] licenseBytes, DongleId dongleId, out FirmwareData[] programsLicenses,
		ILicenseSerializerReporter reporter)
	{
		using var reader = new Reader(dongleId, licenseBytes);
		if (!reader.TryReadUInt16(out var count, reporter))
		{
			programsLicenses = Array.Empty<FirmwareData>();
			return false;
		}

		// The array is sized from the stored count before any body is read, so up to 65535 slots
		// are allocated even when the input is shorter.
		programsLicenses = new FirmwareData[count];
		for (var i = 0; i < count; i++)
		{
			if (!reader.TryReadUInt16(out var programNumberInt, reporter))
				return false;
			// The cast accepts any 16-bit value, including ones not named in ProgramNumber.
			var programNumber = (ProgramNumber)programNumberInt;

			if (!TryDeserializeInternal(reader, programNumber, out var license, reporter))
				return false;

			programsLicenses[i] = license;
		}

		using var ms = new MemoryStream();
		using var writer = new BinaryWriter(ms);
		SerializeInternal(programsLicenses, writer);

		return CheckHash(ms.ToArray(), reader, dongleId, reporter);
	}

	private static void SerializeInternal(FirmwareData program, BinaryWriter writer)
	{
		var simpleLicenses = new List<FeatureData>(program.Licenses.Count);
		var flags = new List<FlagData>(program.Licenses.Count);

		foreach (var license in program.Licenses)
		{
			// Pairs whose key or value equals the default are dropped and never written.
			if (license.Key == default || license.Value == default)
				continue;

			// A pair takes two bytes when both parts are at most 0xFF: key 5 and value 1 become
			// bytes 05 01, while key 300 stays a four-byte entry.
			if (license.Key <= 0xFF && license.Value <= 0xFF)
			{
				flags.Add(new FlagData((byte)license.Key, (byte)license.Value));
				continue;
			}

			simpleLicenses.Add(license);
		}

		// Wide entries come before flags, and TryDeserializeInternal reads them in the same order.
		writer.Write((ushort)simpleLicenses.Count);
		foreach (var sl in simpleLicenses)
		{
			writer.Write(sl.Key);
			writer.Write(sl.Value);
		}

		writer.Write((ushort)flags.Count);
		foreach (var flag in flags)
		{
			writer.Write(flag.Key);
			writer.Write(flag.Value);
		}
	}

	private static void SerializeInternal(IReadOnlyList<FirmwareData> programs, BinaryWriter writer)
	{
		var count = (ushort)programs.Count;
		writer.Write(count);

		// The loop uses the same cast count that was written, so the header matches the number of
		// bodies that follow.
		for (var i = 0; i < count; i++)
		{
			var program = programs[i];
			writer.Write((ushort)program.ProgramNumber);
			SerializeInternal(program, writer);
		}
	}

	private static bool TryDeserializeInternal(Reader reader, ProgramNumber programType,
		[NotNullWhen(true)] out FirmwareData? license, ILicenseSerializerReporter reporter)
	{
		license = null;

		if (!reader.TryReadUInt16(out var simpleLicensesCount, reporter))
			return false;
		var simpleLicenses = new FeatureData[simpleLicensesCount];
		for (var i = 0; i < simpleLicensesCount; i++)
		{
			if (!reader.TryReadFeature(out var feature, reporter))
				return false;
			simpleLicenses[i] = feature;
		}

		if (!reader.TryReadUInt16(out var flagsCount, reporter))
			return false;
		var flags = new FlagData[flagsCount];
		for (var i = 0; i < flagsCount; i++)
		{
			if (!reader.TryReadFlag(out var flag, reporter))
				return false;
			flags[i] = flag;
		}

		// The rebuilt list holds wide entries first, then flag entries, whatever their order was
		// before encoding.
		var licensesArray = simpleLicenses.Concat(flags.Select(f => new FeatureData(f.Key, f.Value))).ToArray();
		license = new FirmwareData(programType, licensesArray);
		return true;
	}

	private static byte[] CalcHash(byte[] data)
	{
		using var sha = SHA256.Create();
		return sha.ComputeHash(data);
	}

	/// <summary>
	/// licenseBytes is the re-encoded body. The stored digest is read from the reader's current
	/// position, and a short read fails before any comparison.
	/// </summary>
	private static bool CheckHash(byte[] licenseBytes, Reader reader, DongleId dongleId,
		ILicenseSerializerReporter reporter)
	{
		using var sha = SHA256.Create();
		var hash = sha.ComputeHash(licenseBytes);
		if (!reader.TryReadBytes(hash.Length, out var expectedHash, reporter))
			return false;

		if (!expectedHash.SequenceEqual(hash))
		{
			reporter.InvalidHash(dongleId);
			return false;
		}

		return true;
	}

	private record FlagData(byte Key, byte Value);

	/// <summary>
	/// Turns end-of-stream into a false result plus a LicenseBytesTooShort report; dongleId is used
	/// only in those reports.
	/// </summary>
	private class Reader(DongleId dongleId, byte[] licenseBytes) : IDisposable
	{
		private DongleId _dongleId = dongleId;
		private byte[] _licenseBytes = licenseBytes;
		private readonly BinaryReader _reader = new(new MemoryStream(licenseBytes));
		/// <summary>
		/// Running total of bytes requested so far. For a 3-byte input, the first UInt16 read
		/// brings it to 2, and a failing second read brings it to 4, which is reported alongside
		/// length 3.
		/// </summary>
		private int _expectedLength = 0;

		public void Dispose()
		{
			_reader.Dispose();
		}

		public bool TryReadUInt16(out ushort value, ILicenseSerializerReporter reporter)
		{
			_expectedLength += sizeof(ushort);
			try
			{
				value = _reader.ReadUInt16();
				return true;
			}
			catch (EndOfStreamException)
			{
				reporter.LicenseBytesTooShort(_dongleId, _licenseBytes.Length, _expectedLength);
				value = 0;
				return false;
			}
		}

		public bool TryReadFeature([NotNullWhen(true)] out FeatureData? value, ILicenseSerializerReporter reporter)
		{
			// Both fields count up front, so a read whose second UInt16 fails still reports four
			// more bytes.
			_expectedLength += sizeof(ushort) + sizeof(ushort);
			try
			{
				value = new FeatureData(_reader.ReadUInt16(), _reader.ReadUInt16());
				return true;
			}
			catch (EndOfStreamException)
			{
				reporter.LicenseBytesTooShort(_dongleId, _licenseBytes.Length, _expectedLength);
				value = null;
				return false;
			}
		}

		public bool TryReadFlag([NotNullWhen(true)] out FlagData? value, ILicenseSerializerReporter reporter)
		{
			_expectedLength += 1 + 1;
			try
			{
				value = new FlagData(_reader.ReadByte(), _reader.ReadByte());
				return true;
			}
			catch (EndOfStreamException)
			{
				reporter.LicenseBytesTooShort(_dongleId, _licenseBytes.Length, _expectedLength);
				value = null;
				return false;
			}
		}

		public bool TryReadBytes(int count, out byte[] value, ILicenseSerializerReporter reporter)
		{
			_expectedLength += count;

			try
			{
				value = _reader.ReadBytes(count);
			}
			catch (EndOfStreamException)
			{
				reporter.LicenseBytesTooShort(_dongleId, _licenseBytes.Length, _expectedLength);
				value = [];
				return false;
			}

			// BinaryReader.ReadBytes returns fewer bytes at end of stream instead of throwing, so
			// a truncated digest is caught here.
			if (value.Length < count)
			{
				reporter.LicenseBytesTooShort(_dongleId, _licenseBytes.Length, _expectedLength);
				return false;
			}

			return true;
		}
	}
}
