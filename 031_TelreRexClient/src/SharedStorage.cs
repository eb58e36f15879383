/*
 * Reads and writes export archives: zip files that hold XML settings entries next to data kept by
 * a BinaryDataStorage. ExportStorage needs Initialize before AddData and Save. It gathers sections
 * in one DataContractStorage, then writes that XML entry and the binary data into the archive.
 * ImportStorage's Initialize opens an archive, builds the XML storage from its root-level entries
 * and loads the binary data, after which GetData reads sections.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using TelreRex.Client.Localization;
using TelreRex.Client.Models;

namespace TelreRex.Client
{
    public abstract class SharedStorage
    {
        protected const string EntryExtension = ".xml";

        internal XmlStorage XmlStorage { get; set; }

        protected System.Version Version { get; }
        protected DataContractResolver TypeResolver { get; }
        protected BinaryDataStorage BinaryDataStorage { get; set; }
        /// <summary>
        /// Each storage gets its own MD5 instance, which the XML storage uses for its
        /// change-detection hashes.
        /// </summary>
        protected HashAlgorithm HashAlgorithm { get; } = MD5.Create();

        protected SharedStorage(DataContractResolver typeResolver, AppInformation appInformation)
        {
            Version = appInformation.Version;
            TypeResolver = typeResolver;
        }
    }

    public class ExportStorage : SharedStorage, IExportStorage
    {
        public ExportStorage(DataContractResolver typeResolver, AppInformation appInformation)
            : base(typeResolver, appInformation)
        { }

        public void Initialize(string value)
        {
            BinaryDataStorage = new BinaryDataStorage(new FakeReporter());
            // No reader is passed, so the document starts empty and gets its root element on the
            // first AddData.
            XmlStorage = new DataContractStorage(value, Version, TypeResolver, BinaryDataStorage, HashAlgorithm, null);
        }

        public void AddData<T>(T value, string sectionName)
        {
            XmlStorage.Serialize(value, sectionName);
        }

        public void Save(string path)
        {
            // CreateSaver returns null when nothing changed since load or the last save. In that
            // case the XML entry is left as it is.
            var saver = XmlStorage.CreateSaver();

            // OpenOrCreate with Update mode opens an existing archive in place rather than
            // truncating it, so entries not rewritten here remain.
            using (var fs = new FileStream(path, FileMode.OpenOrCreate))
            {
                using (var zip = new ZipArchive(fs, ZipArchiveMode.Update))
                {
                    if (saver != null)
                        SaveEntry(saver, zip);
                    BinaryDataStorage.Save(zip);
                }
            }
        }

        private static void SaveEntry(XmlStorage.XmlStorageSaver saver, ZipArchive zip)
        {
            var entryName = saver.Name + EntryExtension;
            try
            {
                // Any entry with the same name is deleted first, because a zip archive can hold
                // several entries with one name.
                zip.GetEntry(entryName)?.Delete();
                using (var entryStream = zip.CreateEntry(entryName).Open())
                {
                    var stream = new StreamWriter(entryStream);
                    saver.Save(stream);
                }
            }
            catch (System.Exception)
            {
                // Restores the XML storage's change flag and previous hash, so a later Save
                // produces a saver and writes the entry again; the exception is then rethrown.
                saver.OnSaveFailed();
                throw;
            }
        }
    }

    public class ImportStorage : SharedStorage, IImportStorage
    {
        public ImportStorage(DataContractResolver typeResolver, AppInformation appInformation)
            : base(typeResolver, appInformation)
        { }

        public void Initialize(string value)
        {
            using (var fs = new FileStream(value, FileMode.Open, FileAccess.Read))
            {
                using (var zip = new ZipArchive(fs, ZipArchiveMode.Read))
                {
                    BinaryDataStorage = new BinaryDataStorage(new FakeReporter());
                    LoadAllEntries(zip);
                    BinaryDataStorage.Load(zip);
                }
            }

            void LoadAllEntries(ZipArchive zip)
            {
                // Only entries at the archive root are read as XML storages; names containing '/'
                // are skipped here.
                foreach (var entry in zip.Entries.Where(item => !item.FullName.Contains('/')))
                {
                    using (var stream = new StreamReader(entry.Open()))
                    {
                        // The entry's file name without its extension becomes the storage name.
                        // The document is parsed from the stream before the stream is disposed.
                        XmlStorage = new DataContractStorage(Path.GetFileNameWithoutExtension(entry.Name), Version, TypeResolver, BinaryDataStorage, HashAlgorithm, stream);
                    }
                }
            }
        }

        public T GetData<T>(string sectionName)
        {
            return XmlStorage.Deserialize<T>(sectionName, null);
        }
    }

    /// <summary>
    /// All three methods are empty, so errors reported by the binary data storage are dropped.
    /// </summary>
    public class FakeReporter : IBinaryDataStorageReporter
    {
        public void InconsistentStateError(string id)
        {
        }

        public void StreamReadError(string entryFullName, System.Exception exception)
        {
        }

        public void StreamWriteError(string entryName, System.Exception exception)
        {
        }
    }
}
