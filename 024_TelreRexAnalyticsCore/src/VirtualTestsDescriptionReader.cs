/*
 * Tracks virtual test archives, which are .vtd zip files in a fixed folder under common
 * application data. CheckFilesListChanges scans the folder and reads info.json from each new
 * archive into a VirtualTestInfo keyed by file name. It then drops tests whose files are gone and
 * swaps in a new list. GetSample loads an archive's sample image on its first request and caches
 * it by test ID, and the scan evicts cache entries of removed tests. Read errors are caught and
 * turned into null, so a bad archive is skipped rather than ending the scan.
 */
namespace TelreRex.Analytics.Core
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Ionic.Zip;
    using TelreRex.Analytics.Core.Services;
    using Newtonsoft.Json;

    public class VirtualTestsDescriptionReader : IVirtualTestsDescriptionReader
    {
        internal const string InfoEntryName = "info.json";

        private const string TestExtension = ".vtd";

        /// <summary>
        /// Replaced as a whole and never changed in place, so a caller holding AccessibleTests
        /// keeps a consistent list while a scan builds the next one.
        /// </summary>
        private List<VirtualTestInfo> _accessibleTests = new List<VirtualTestInfo>();

        /// <summary>
        /// Concurrent so that GetSample can be called from several threads. A null from ReadSample
        /// is cached as well, so a failed load is not retried until a scan removes that test. Under
        /// a race, GetOrAdd may run the loader more than once.
        /// </summary>
        private readonly ConcurrentDictionary<string, CompressedImage> _samples =
            new ConcurrentDictionary<string, CompressedImage>();

        public IReadOnlyList<VirtualTestInfo> AccessibleTests => _accessibleTests;

        public CompressedImage GetSample(string testId)
        {
            // The test ID is the archive file name, so joining it with the folder gives the
            // archive path.
            return _samples.GetOrAdd(testId, id => ReadSample(Path.Combine(GetVirtualTestsDirectory(), id)));
        }

        public void CheckFilesListChanges()
        {
            // Keyed by file name, which is unique within one folder. The extension match is
            // case-sensitive, so ".VTD" files are ignored. A missing folder makes EnumerateFiles
            // throw.
            var directoryFiles = Directory.EnumerateFiles(GetVirtualTestsDirectory())
                                          .Where(file => Path.GetExtension(file) == TestExtension)
                                          .ToDictionary(Path.GetFileName);

            // Works on a copy, so the published list is untouched until the final assignment.
            var newList = new List<VirtualTestInfo>(_accessibleTests);

            foreach (var testFile in directoryFiles)
            {
                // Reads only files that have no test with the same ID yet. Unreadable archives
                // give null and are left out, so the next scan tries them again.
                if (newList.FirstOrDefault(test => test.Id == testFile.Key) is null)
                {
                    if (ReadInfo(testFile.Value) is VirtualTestInfo info) newList.Add(info);
                }
            }

            // Iterates over a snapshot array so that items can be removed from newList inside the
            // loop.
            foreach (var test in newList.ToArray())
            {
                if (!directoryFiles.ContainsKey(test.Id))
                {
                    newList.Remove(test);
                    _samples.TryRemove(test.Id, out _);
                }
            }

            foreach (var testFile in directoryFiles)
            {
                if (newList.FirstOrDefault(test => test.Id == testFile.Key) is null)
                {
                    if (ReadInfo(testFile.Value) is VirtualTestInfo info) newList.Add(info);
                }
            }

            // Publishes the new list with a single reference assignment.
            _accessibleTests = newList;
        }

        /// <summary>
        /// Opens the archive with the shared password and finds the entry whose full name is
        /// exactly info.json, so an entry in a subfolder does not match. It deserializes that entry
        /// into the descriptor. A missing entry or any exception gives null, and JSON text "null"
        /// gives an info whose descriptor is null.
        /// </summary>
        private static VirtualTestInfo ReadInfo(string file)
        {
            try
            {
                using (var zip = ZipFile.Read(file))
                {
                    zip.Password = VirtualTestsArchiveProvider.Password;
                    var infoEntry = zip.FirstOrDefault(entry => entry.FileName == InfoEntryName);
                    if (infoEntry is null)
                    {
                        return null;
                    }

                    using (var infoStream = infoEntry.OpenReader())
                    using (var reader = new StreamReader(infoStream))
                    {
                        var descriptor = JsonConvert.DeserializeObject<VirtualTestDescriptor>(reader.ReadToEnd());
                        return new VirtualTestInfo(Path.GetFileName(file), descriptor);
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads info.json again to learn SamplePath, then reads that entry into a byte array that
        /// is always labelled PNG. It returns null for a missing info entry, an empty path, a
        /// missing sample entry or any exception.
        /// </summary>
        private static CompressedImage ReadSample(string file)
        {
            try
            {
                VirtualTestDescriptor descriptor;

                using (var zip = ZipFile.Read(file))
                {
                    zip.Password = VirtualTestsArchiveProvider.Password;
                    var infoEntry = zip.FirstOrDefault(entry => entry.FileName == InfoEntryName);
                    if (infoEntry is null)
                    {
                        return null;
                    }

                    using (var infoStream = infoEntry.OpenReader())
                    using (var reader = new StreamReader(infoStream))
                    {
                        descriptor = JsonConvert.DeserializeObject<VirtualTestDescriptor>(reader.ReadToEnd());
                    }

                    if (string.IsNullOrEmpty(descriptor?.SamplePath))
                    {
                        return null;
                    }

                    var sampleEntry = zip.FirstOrDefault(entry => entry.FileName == descriptor.SamplePath);
                    if (sampleEntry is null) return null;

                    using (var sampleStream = sampleEntry.OpenReader())
                    {
                        // The buffer is sized from the stream's length. Read is called in a loop
                        // because one call may return fewer bytes. If the stream ends early, the
                        // loop stops and the rest of the buffer stays zero.
                        var buffer = new byte[sampleStream.Length];
                        int offset = 0;
                        int read;
                        while (offset < buffer.Length
                               && (read = sampleStream.Read(buffer, offset, buffer.Length - offset)) > 0)
                        {
                            offset += read;
                        }

                        return new CompressedImage(CompressedImageType.Png, buffer);
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Builds the folder path under the machine-wide common application data folder; the scan
        /// and each uncached sample load both resolve it again.
        /// </summary>
        internal static string GetVirtualTestsDirectory()
        {
            return Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Torlarex",
                "Analytics",
                "VirtualTests");
        }
    }
}
