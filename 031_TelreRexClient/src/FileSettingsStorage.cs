using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using TelreRex.Client.Localization;
using TelreRex.Client.SDK;

namespace TelreRex.Client
{
    /// <summary>
    /// A settings file: a zip holding the sections in one XML entry (DataContractStorage) and their
    /// binary data under bin/ (BinaryDataStorage). Save writes a new file and keeps the old one as a
    /// backup, which is read when the file itself cannot be. A change of the file by another
    /// program reloads it and raises SettingsChangedFromOutside. A storage made from bytes (the
    /// enterprise profile) has no file: it is never saved or watched.
    /// </summary>
    public abstract class FileSettingsStorage : ISettingsStorage
    {
        private const string EntryName = "Settings";
        private const string EntryExtension = ".xml";
        private static readonly TimeSpan OwnWriteWindow = TimeSpan.FromSeconds(2);

        private readonly object _syncRoot = new();
        private readonly System.Version _version;
        private readonly DataContractResolver? _dataContractResolver;
        private readonly FileSystemWatcher? _watcher;
        private BinaryDataStorage _binaryDataStorage;
        private XmlStorage _storage;
        private DateTime _lastOwnWrite = DateTime.MinValue;
        private bool _ignoreSave;
        private bool _disposed;

        public event EventHandler? SettingsChangedFromOutside;
        public event EventHandler? BeforeSave;

        protected SettingsStorageReporter Reporter { get; }

        /// <summary>
        /// Null for a storage made from bytes.
        /// </summary>
        public string? FilePath { get; }

        private string BackupPath => FilePath + ".bak";

        protected FileSettingsStorage(string filePath, System.Version version, SettingsStorageReporter reporter,
            DataContractResolver? dataContractResolver)
        {
            FilePath = filePath ?? throw new ArgumentNullException(nameof(filePath));
            _version = version;
            Reporter = reporter ?? throw new ArgumentNullException(nameof(reporter));
            _dataContractResolver = dataContractResolver;
            Load();

            var directory = Path.GetDirectoryName(FilePath);
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
                _watcher = new FileSystemWatcher(directory, Path.GetFileName(FilePath))
                {
                    NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.FileName | NotifyFilters.Size,
                };
                _watcher.Changed += File_Changed;
                _watcher.Created += File_Changed;
                _watcher.Renamed += File_Changed;
                _watcher.EnableRaisingEvents = true;
            }
        }

        protected FileSettingsStorage(byte[] bytes, System.Version version, SettingsStorageReporter reporter,
            DataContractResolver? dataContractResolver)
        {
            _version = version;
            Reporter = reporter ?? throw new ArgumentNullException(nameof(reporter));
            _dataContractResolver = dataContractResolver;
            try
            {
                using var stream = new MemoryStream(bytes ?? throw new ArgumentNullException(nameof(bytes)), false);
                (_storage, _binaryDataStorage) = Read(stream, "enterprise profile");
            }
            catch (Exception exception)
            {
                Reporter.LoadError("enterprise profile", exception);
                (_storage, _binaryDataStorage) = CreateEmpty();
            }
        }

        /// <summary>
        /// Once true, nothing is saved any more; setting it back to false does not undo saves.
        /// </summary>
        public bool IgnoreSave
        {
            get => _ignoreSave;
            set => _ignoreSave = value;
        }

        public T Deserialize<T>(string section, Func<T> defaultValueFactory, string? entryName = null)
        {
            var name = GetSectionName(section, entryName);
            lock (_syncRoot)
            {
                try
                {
                    return _storage.Deserialize(name, defaultValueFactory);
                }
                catch (Exception exception)
                {
                    Reporter.DeserializationError(name, exception);
                    return defaultValueFactory();
                }
            }
        }

        public void Serialize<T>(T value, string section, string? entryName = null)
        {
            var name = GetSectionName(section, entryName);
            lock (_syncRoot)
            {
                try
                {
                    _storage.Serialize(value, name);
                }
                catch (Exception exception)
                {
                    Reporter.SerializationError(name, exception);
                }
            }
        }

        public void RemoveSection(string sectionName, string? entryName = null)
        {
            var name = GetSectionName(sectionName, entryName);
            lock (_syncRoot)
            {
                try
                {
                    _storage.RemoveSection(name);
                }
                catch (Exception exception)
                {
                    Reporter.RemoveSectionError(name, exception);
                }
            }
        }

        /// <summary>
        /// Lets BeforeSave's subscribers put in their values, then writes the file when a section
        /// changed since it was read or last saved.
        /// </summary>
        public void Save()
        {
            if (IgnoreSave || FilePath == null)
                return;

            try
            {
                BeforeSave?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception exception)
            {
                Reporter.BeforeSaveError(FilePath, exception);
            }

            lock (_syncRoot)
            {
                var saver = _storage.CreateSaver();
                if (saver == null)
                    return;

                var tempPath = FilePath + ".tmp";
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
                    using (var stream = new FileStream(tempPath, FileMode.Create, FileAccess.ReadWrite))
                    using (var zip = new ZipArchive(stream, ZipArchiveMode.Update))
                    {
                        using (var writer = new StreamWriter(zip.CreateEntry(EntryName + EntryExtension).Open()))
                        {
                            saver.Save(writer);
                        }

                        _binaryDataStorage.Save(zip);
                    }
                }
                catch (Exception exception)
                {
                    Reporter.SaveError(FilePath, exception);
                    saver.OnSaveFailed();
                    return;
                }

                _lastOwnWrite = DateTime.UtcNow;
                try
                {
                    if (File.Exists(FilePath))
                        File.Replace(tempPath, FilePath, BackupPath);
                    else
                        File.Move(tempPath, FilePath);
                }
                catch (Exception exception)
                {
                    Reporter.ReplaceError(FilePath, exception);
                    saver.OnSaveFailed();
                }

                _lastOwnWrite = DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Saves what changed and stops watching the file.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
                return;

            _disposed = true;
            if (_watcher != null)
            {
                _watcher.EnableRaisingEvents = false;
                _watcher.Dispose();
            }

            Save();
        }

        private static string GetSectionName(string section, string? entryName)
            => string.IsNullOrEmpty(entryName) ? section : $"{section}.{entryName}";

        private void Load()
        {
            lock (_syncRoot)
            {
                (_storage, _binaryDataStorage) = LoadFile();
            }
        }

        private (XmlStorage, BinaryDataStorage) LoadFile()
        {
            if (!File.Exists(FilePath))
                return CreateEmpty();

            try
            {
                return ReadFile(FilePath!);
            }
            catch (Exception exception)
            {
                Reporter.LoadError(FilePath!, exception);
            }

            if (!File.Exists(BackupPath))
                return CreateEmpty();

            try
            {
                var result = ReadFile(BackupPath);
                Reporter.BackupProfileHasBeenUsed(FilePath!);
                return result;
            }
            catch (Exception exception)
            {
                Reporter.LoadError(BackupPath, exception);
                return CreateEmpty();
            }
        }

        private (XmlStorage, BinaryDataStorage) ReadFile(string path)
        {
            using var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
            return Read(stream, path);
        }

        private (XmlStorage, BinaryDataStorage) Read(Stream stream, string source)
        {
            using var zip = new ZipArchive(stream, ZipArchiveMode.Read);
            var binaryDataStorage = new BinaryDataStorage(Reporter);
            var entry = zip.GetEntry(EntryName + EntryExtension)
                        ?? zip.Entries.FirstOrDefault(e => !e.FullName.Contains('/') && e.Name.EndsWith(EntryExtension));
            XmlStorage storage;
            if (entry == null)
            {
                storage = CreateStorage(binaryDataStorage, null);
            }
            else
            {
                try
                {
                    using var reader = new StreamReader(entry.Open());
                    storage = CreateStorage(binaryDataStorage, reader);
                }
                catch (Exception exception)
                {
                    Reporter.EntryLoadError(entry.FullName, exception);
                    throw;
                }
            }

            binaryDataStorage.Load(zip);

            var fileVersion = storage.ReadVersion();
            if (fileVersion != null && fileVersion > _version)
                Reporter.VersionError(source, fileVersion, _version);

            return (storage, binaryDataStorage);
        }

        private (XmlStorage, BinaryDataStorage) CreateEmpty()
        {
            var binaryDataStorage = new BinaryDataStorage(Reporter);
            return (CreateStorage(binaryDataStorage, null), binaryDataStorage);
        }

        private XmlStorage CreateStorage(BinaryDataStorage binaryDataStorage, TextReader? reader)
            => new DataContractStorage(EntryName, _version, _dataContractResolver, binaryDataStorage, MD5.Create(), reader);

        private void File_Changed(object sender, FileSystemEventArgs e)
        {
            if (_disposed || DateTime.UtcNow - _lastOwnWrite < OwnWriteWindow)
                return;

            Load();
            SettingsChangedFromOutside?.Invoke(this, EventArgs.Empty);
        }
    }
}
