/*
 * Loads camera model descriptions from the directory holding this assembly and exposes them along
 * with any error messages gathered while reading. The constructor finds that directory and passes
 * it, with a private Reporter, to CameraModelDescriptions.Read. It then copies the loaded models
 * and the reporter's error list into the public properties. The Reporter implements
 * IErrorsReporter by formatting each callback into a localized message and adding it to one list,
 * so Errors and ClearErrors both act on that same list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using TelreRex.IPCamsDesc;

namespace TelreRex.Configurator.SDK.Models
{
    // ReSharper disable once UnusedType.Global
    public class CameraModelDescriptionsService : ICameraModelDescriptionsService 
    {
        /// <summary>
        /// Holds the reporter's own list, not a copy, so messages cleared later through ClearErrors
        /// disappear from here too.
        /// </summary>
        public IReadOnlyList<string> Errors { get; }
        public IReadOnlyList<CameraModelDescription> Models { get; }

        /// <summary>
        /// The lookup is delegated to the loaded descriptions, which decide what an unknown index
        /// returns.
        /// </summary>
        public CameraModelDescription GetModelFor(int modelIndex)
        {
            return _desc.GetModelFor(modelIndex);
        }

        public CameraModelDescriptionsService()
        {
            var assembly = GetType().Assembly;
            var path = Path.GetDirectoryName(assembly.Location);
            // The reporter is created before the null check so that a directory failure lands in
            // the same list as any later read errors.
            _reporter = new Reporter(path);
            if (path == null)
            {
                _reporter.DetectAssemblyDirectoryError(assembly.GetName().Name);
            }
            // When the directory cannot be found, reading still runs with an empty path, so file
            // errors from that read are collected after the directory error.
            _desc = CameraModelDescriptions.Read(path ?? string.Empty, _reporter);
            Models = _desc.Models;
            // Taken after Read so that errors raised during loading are included.
            Errors = _reporter.GetErrors();
        }

        public void ClearErrors()
        {
            _reporter.ClearErrors();
        }

        private readonly CameraModelDescriptions _desc;
        private readonly Reporter _reporter;
        
        /// <summary>
        /// Apart from the directory error and the two file errors, every message embeds _path, the
        /// directory captured at construction, because those callbacks receive no path of their
        /// own.
        /// </summary>
        private class Reporter : IErrorsReporter
        {
            public Reporter(string path)
            {
                _path = path;
            }

            public IReadOnlyList<string> GetErrors() => _errors;

            public void ClearErrors() => _errors.Clear();

            public void DetectAssemblyDirectoryError(string assembly)
            {
                _errors.Add(string.Format(Localization.DetectAssemblyDirectoryError, assembly));
            }
            
            void IErrorsReporter.FileNotFound(string path)
            {
                _errors.Add(string.Format(Localization.FileNotFoundError, path));
            }

            void IErrorsReporter.FileReadError(string path, Exception exception)
            {
                _errors.Add(string.Format(Localization.FileReadError, path, exception.Message));
            }

            void IErrorsReporter.CheckVersionError(int fileVersion, int requiredVersion)
            {
                _errors.Add(string.Format(Localization.IPCamsDescCheckVersionError, _path, fileVersion, requiredVersion));
            }

            void IErrorsReporter.FindModelError(string brand, string model)
            {
                // The find-model text is formatted first and then wrapped as the detail of a
                // general file read error for the directory; the three callbacks below follow the
                // same pattern.
                _errors.Add(string.Format(Localization.FileReadError, _path, string.Format( Localization.FindModelError, brand, model)));
            }

            void IErrorsReporter.TranslationRuleParseError(string oldIndex, Exception exception)
            {
                _errors.Add(string.Format(Localization.FileReadError, _path, string.Format(Localization.TranslationRuleParseError, oldIndex, exception.Message)));
            }

            void IErrorsReporter.ProcessDescriptionError(string camName, Exception exception)
            {
                _errors.Add(string.Format(Localization.FileReadError, _path, string.Format(Localization.ProcessDescriptionError, camName, exception.Message)));
            }

            void IErrorsReporter.MediaTypeParseError(string mediaTypeString)
            {
                _errors.Add(string.Format(Localization.FileReadError, _path, string.Format(Localization.MediaTypeParseError, mediaTypeString)));
            }

            void IErrorsReporter.UnknownError(Exception exception)
            {
                // The exception object itself is formatted, so its ToString output becomes the
                // detail rather than only its message.
                _errors.Add(string.Format(Localization.FileReadError, _path, exception));
            }

            private readonly List<string> _errors = new();
            private readonly string _path;
        }
    }
}
