/*
 * Holds the camera model list loaded by IPCamDescriptionsReader and resolves model indexes to
 * descriptions. Every list ends with the four placeholder models, and lookups first translate
 * indexes through an old-to-new table. When reading fails, the error goes to the reporter, and a
 * list holding only the placeholders is returned instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using TelreRex.Settings;

namespace TelreRex.IPCamsDesc
{
    /// <summary>
    /// Represents methods for getting information from IP Cams description
    /// </summary>
    public class CameraModelDescriptions : ICameraModelDescriptions
    {
        [NotNull]
        public static CameraModelDescriptions Read([NotNull] string path, [CanBeNull] IErrorsReporter reporter)
        {
            try
            {
                return IPCamDescriptionsReader.Read(path, reporter);
            }
            catch(Exception ex)
            {
                if (reporter != null) reporter.UnknownError(ex);
                return new CameraModelDescriptions();
            }
        }

        /// <summary>
        /// Example: with the table {5: 20}, index 5 resolves to the model with index 20. The search
        /// is linear and returns the first match, and loaded models come before the placeholders.
        /// An index that matches nothing falls back to the JPEG placeholder.
        /// </summary>
        public CameraModelDescription GetModelFor(int modelIndex)
        {
            if (_oldModelsTable.TryGetValue(modelIndex, out var actualModelIndex))
            {
                modelIndex = actualModelIndex;
            }

            return Models.FirstOrDefault(desc => desc.CamModel == modelIndex) 
                ?? CameraModelDescription.UnknownJpegModel;
        }

        internal CameraModelDescriptions(IPCamDescription[] descList, Dictionary<int, int> oldModelsTable)
        {
            _oldModelsTable = oldModelsTable;
            Models = descList.Select(desc => new CameraModelDescription(desc))
                .Concat(new[] { CameraModelDescription.UnknownJpegModel, CameraModelDescription.UnknownMJPEGModel, 
                    CameraModelDescription.UnknownRTSPH264Model, CameraModelDescription.UnknownOnvifModel })
                .ToArray();
        }

        internal CameraModelDescriptions()
        {
            _oldModelsTable = new Dictionary<int, int>();
            Models = new[] { CameraModelDescription.UnknownJpegModel, CameraModelDescription.UnknownMJPEGModel, 
                CameraModelDescription.UnknownRTSPH264Model, CameraModelDescription.UnknownOnvifModel };
        }

        public IReadOnlyList<CameraModelDescription> Models { get; }

        private readonly Dictionary<int, int> _oldModelsTable;
    }
}
