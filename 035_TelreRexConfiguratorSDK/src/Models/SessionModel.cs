/*
 * Holds the current session and stores it as JSON at the path the files-paths provider gives. The
 * constructor loads the file once, and a missing or unreadable file yields Session.Default. Save
 * writes Data back; on any failure it logs the error and replaces Data with the default session
 * instead of throwing.
 */
using Catel.Logging;
using TelreRex.Configurator.SDK.Config;
using TelreRex.Configurator.SDK.Helpers;
using TelreRex.Configurator.SDK.Services;
using System;
using System.IO;

namespace TelreRex.Configurator.SDK.Models
{
    internal class SessionModel : IDataModel<ISession>
    {
        private static ILog Log { get; } = LogManager.GetCurrentClassLogger();

        public ISession Data { get; private set; }

        private IFilesPathsProvider FilesPathsProvider { get; }

        public SessionModel(IFilesPathsProvider filesPathsProvider)
        {
            FilesPathsProvider = filesPathsProvider ?? throw new ArgumentNullException(nameof(filesPathsProvider));

            Data = Load(FilesPathsProvider) ?? Session.Default;
        }

        public void Save()
        {
            try
            {
                SaveInternal();
            }
            catch (Exception e)
            {
                Log.Error(e, "Error while save session");
                // After a failed save the in-memory session is reset, so edits that were not
                // written are dropped.
                Data = Session.Default;
            }
        }

        private void SaveInternal()
        {
            var fileNameFull = FilesPathsProvider.SessionFullPath;
            var content = SerializationHelper.SerializeJson(Data);

            var directoryName = Path.GetDirectoryName(fileNameFull);

            // A bare file name such as session.json has an empty directory part and is rejected
            // here; Save catches the exception.
            if (String.IsNullOrWhiteSpace(directoryName))
            {
                throw new Exception("Invalid session file path");
            }

            if (!Directory.Exists(directoryName))
            {
                Directory.CreateDirectory(directoryName);
            }

            // Overwrites any existing session file.
            File.WriteAllText(fileNameFull, content);
        }

        private static ISession Load(IFilesPathsProvider filesPathsProvider)
        {
            try
            {
                var fileNameFull = filesPathsProvider.SessionFullPath;

                if (!File.Exists(fileNameFull))
                {
                    // Null makes the constructor fall back to Session.Default.
                    return null;
                }

                var content = File.ReadAllText(fileNameFull);
                return SerializationHelper.DeserializeJson<ISession>(content);
            }
            catch (Exception e)
            {
                Log.Error(e, "Error while load session");
            }

            return null;
        }

    }
}
