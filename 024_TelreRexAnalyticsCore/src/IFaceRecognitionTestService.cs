/*
 * Test operations are keyed by a uint id: set a config directory, mass-convert images to
 * templates, clear or upload templates, open a video source, and run identification or detection.
 * GetStatus reads the status string for an id and RemoveStatus drops it.
 */
using System.Threading.Tasks;

namespace TelreRex.Analytics.Core
{
    public interface IFaceRecognitionTestService
    {
        Task SetConfigDirAsync(uint id, string configDirPath);

        Task StartMassConvertImageToIdentifyTemplateAsync(uint id, string sourceDirPath, string targetDirPath, string logFilePath);

        Task ClearTemplatesAsync(uint id);

        Task UploadTemplatesAsync(uint id, string targetDirPath, int type);

        Task InitVideoSourceAsync(uint id, string videoSourcePath, int mode);

        Task StartIdentificationAsync(uint id, string logFilePath, string imagesDirPath, int listLength);

        string GetStatus(uint id);

        void RemoveStatus(uint id);

        Task StartDetectionAsync(uint id, string logFilePath, string imagesDirPath);
    }
}
