/*
 * Keeps binary blobs in memory under Guid ids, deduplicated by a SHA-1 hex hash, and stores them
 * in a zip archive under "bin/" with one entry per distinct hash plus a "links" text entry mapping
 * each Guid to its hash. SaveBytes and LoadBytes serve callers while an object graph is written or
 * read. Load fills the dictionary from a zip and Save writes it back. Save rewrites links only
 * when the id–hash pairs changed, then deletes bin entries that no link names. Stream failures go
 * to the reporter instead of being thrown, so a damaged entry just leaves its ids unloaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using TelreRex.Client.Localization;
using TelreRex.Client.SDK;

namespace TelreRex.Client
{
	public class BinaryDataStorage
	{
		private readonly IBinaryDataStorageReporter                 _reporter;
		private const    string                               BinFolderFullName = "bin/";
		private const    string                               LinksEntryName    = BinFolderFullName + "links";
		/// <summary>
		/// After Load several Guids can point to the same array, because every id linked to one
		/// hash receives the array read from that entry.
		/// </summary>
		private readonly Dictionary<Guid, (byte[] bytes, string hash)> _storage          = new Dictionary<Guid, (byte[], string)>();

		public BinaryDataStorage(IBinaryDataStorageReporter reporter)
		{
			_reporter = reporter;
		}

		/// <summary>
		/// Scans every stored pair for an equal hash, so saving the same content twice returns the
		/// first Guid and stores the bytes once; each call costs one hash plus a linear pass.
		/// </summary>
		public Guid SaveBytes(BinaryData binaryData)
		{
			var hash = GetHashString(binaryData.Bytes);
			foreach (KeyValuePair<Guid, (byte[] bytes, string hash)> pair in _storage)
				if (pair.Value.hash == hash)
					return pair.Key;
			var id = Guid.NewGuid();
			_storage[id] = (binaryData.Bytes, hash);
			return id;
		}

		/// <summary>
		/// The returned BinaryData wraps the stored array itself; an unknown id is reported as an
		/// inconsistent state and yields null.
		/// </summary>
		public BinaryData? LoadBytes(Guid id)
		{
			if (_storage.TryGetValue(id, out var tuple))
				return new BinaryData{Bytes = tuple.bytes};
			_reporter.InconsistentStateError(id.ToString());
			return null;
		}

		/// <summary>
		/// Ids that are not stored are skipped, since Dictionary.Remove just returns false for
		/// them.
		/// </summary>
		public void DeleteBytes(IEnumerable<Guid> toDelete)
		{
			foreach (var guid in toDelete)
				_storage.Remove(guid);
		}

		/// <summary>
		/// Merges into the current dictionary without clearing it; without a links entry nothing is
		/// loaded, and if links cannot be read no bin entry is read either.
		/// </summary>
		public void Load(ZipArchive zip)
		{
			var linksEntry = zip.GetEntry(LinksEntryName);
			if (linksEntry == null)
				return;
			IReadOnlyList<(Guid id, string hash)> links;
			try
			{
				using var reader = new StreamReader(linksEntry.Open());
				links = ReadLinks(reader);
			}
			catch (Exception e)
			{
				_reporter.StreamReadError(LinksEntryName, e);
				return;
			}

			foreach (var zipEntry in EntriesInBinFolder(zip.Entries))
			{
				// A bin entry's name is its hash, so every id linked to that name is collected;
				// entries no link mentions are not read.
				var ids = links.Where(item => item.hash == zipEntry.Name).Select(item => item.id).ToArray();
				if (ids.Length == 0)
					continue;
				var bytes = new byte[zipEntry.Length];
				try
				{
					using var reader = new BinaryReader(zipEntry.Open());
					bytes = reader.ReadBytes(bytes.Length);
					foreach (var id in ids)
						_storage[id] = (bytes, zipEntry.Name);
				}
				catch (Exception e)
				{
					_reporter.StreamReadError(zipEntry.FullName, e);
				}
			}
		}

		public void Save(ZipArchive zip)
		{
			// Adds the "bin/" directory entry once; EntriesInBinFolder later skips it because its
			// Name is empty.
			if (zip.GetEntry(BinFolderFullName) == null)
				zip.CreateEntry(BinFolderFullName);
			var links = new List<(Guid id, string hash)>(_storage.Count);
			foreach (var pair in _storage)
			{
				var id = pair.Key;
				var (bytes, hash) = pair.Value;
				var path = BinFolderFullName + hash;
				links.Add((id, hash));
				// An existing entry with this hash already holds these bytes, so it is left
				// untouched and only the link is recorded.
				var entry = zip.GetEntry(path);
				if (entry != null)
					continue;
				entry = zip.CreateEntry(path);
				try
				{
					using var writer = entry.Open();
					writer.Write(bytes, 0, bytes.Length);
				}
				catch (Exception e)
				{
					_reporter.StreamWriteError(path, e);
				}
			}

			var linksEntry = zip.GetEntry(LinksEntryName);
			// The links entry is rebuilt only when its pairs differ, so an unchanged archive keeps
			// the old entry.
			if (!LinksAreEqual(linksEntry, links))
			{
				linksEntry?.Delete();
				linksEntry = zip.CreateEntry(LinksEntryName);
				try
				{
					using var writer = new StreamWriter(linksEntry.Open());
					WriteLinks(links, writer);
				}
				catch (Exception e)
				{
					_reporter.StreamWriteError(LinksEntryName, e);
				}
			}

			// Runs after links are written and deletes bin entries whose name matches no current
			// hash, such as content whose ids were removed with DeleteBytes.
			RemoveUnboundedEntries(links, zip);
		}

		private bool LinksAreEqual(ZipArchiveEntry? linksEntry, IReadOnlyList<(Guid id, string hash)> links)
		{
			if (linksEntry == null)
				return links.Count == 0;
			IReadOnlyList<(Guid id, string hash)> entryLinks;
			try
			{
				using var reader = new StreamReader(linksEntry.Open());
				entryLinks = ReadLinks(reader);
			}
			catch (Exception e)
			{
				_reporter.StreamReadError(linksEntry.FullName, e);
				return false;
			}

			// Both lists are sorted by id before comparing, so pairs written in another order
			// still count as equal.
			return entryLinks.OrderBy(item => item.id).SequenceEqual(links.OrderBy(item => item.id));
		}

		private static void WriteLinks(IReadOnlyList<(Guid id, string hash)> links, StreamWriter writer)
		{
			// One line per pair, "guid<TAB>hash", the format ReadLinks parses.
			foreach (var (id, hash) in links)
				writer.WriteLine($"{id}\t{hash}");
		}

		private static IReadOnlyList<(Guid id, string hash)> ReadLinks(TextReader reader)
		{
			var result = new List<(Guid, string)>();
			while (reader.ReadLine() is string line)
			{
				var strings = line.Split('\t');
				// Lines with fewer than two tab fields or an unparseable Guid are skipped; fields
				// after the second are ignored.
				if (strings.Length >= 2 && Guid.TryParse(strings[0], out var guid))
					result.Add((guid, strings[1]));
			}

			return result;
		}

		private static string GetHashString(byte[] bytes)
		{
			byte[] hash;
			using (var sha1 = SHA1.Create())
				hash = sha1.ComputeHash(bytes);
			// The 20-byte SHA-1 digest becomes 40 uppercase hex characters, two per byte, and that
			// string is also the entry name under "bin/".
			return hash.Aggregate(new StringBuilder(), (builder, @byte) => builder.Append(@byte.ToString("X2"))).ToString();
		}

		private static void RemoveUnboundedEntries(List<(Guid id, string hash)> links, ZipArchive zip)
		{
			foreach (var zipEntry in EntriesInBinFolder(zip.Entries).Where(zipEntry => links.All(item => item.hash != zipEntry.Name)).ToArray())
				zipEntry.Delete();
		}

		private static IEnumerable<ZipArchiveEntry> EntriesInBinFolder(IEnumerable<ZipArchiveEntry> allEntries)
		{
			// Keeps entries under "bin/" that have a file name, which drops the folder entry
			// itself, and leaves out the links entry.
			return allEntries.Where(zipEntry => zipEntry.FullName.StartsWith(BinFolderFullName)
			                                    && !string.IsNullOrEmpty(zipEntry.Name)
			                                    && zipEntry.FullName != LinksEntryName);
		}
	}
}
