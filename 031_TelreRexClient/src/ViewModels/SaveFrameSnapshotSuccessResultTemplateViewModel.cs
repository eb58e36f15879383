/*
 * View model shown after a frame snapshot was saved, exposing the folder it went to and commands
 * to open the file or show it in Explorer.
 */
#nullable enable
using System.Diagnostics;
using Catel.IO;
using Catel.MVVM;
using Path = System.IO.Path;

namespace TelreRex.Client.ViewModels
{
    public class SaveFrameSnapshotSuccessResultTemplateViewModel : ViewModelBase
    {
        public SaveFrameSnapshotSuccessResultTemplateViewModel(string filePath)
        {
            // filePath gets no null check of its own; only the directory lookup below can throw.
            FilePath = filePath;
            // Catel's GetDirectoryName is called explicitly here, and a null result is reported as
            // an ArgumentNullException on filePath.
            FileDirectory = Catel.IO.Path.GetDirectoryName(filePath) ?? throw new ArgumentNullException(nameof(filePath));

            OpenFileDirectoryCommand = new Command(OpenFileDirectory);
            OpenFileCommand = new Command(OpenFile);
        }

        private string FilePath { get; }

        public string FileDirectory { get; }

        public Command OpenFileDirectoryCommand { get; }
        public Command OpenFileCommand { get; }

        private void OpenFile()
        {
            // With UseShellExecute the image opens in whatever program the shell associates with
            // its extension.
            ProcessStartInfo psi = new ProcessStartInfo
            {
                FileName = FilePath,
                UseShellExecute = true
            };
            // Start failures are swallowed, so a missing file or missing association goes
            // unreported.
            try
            {
                Process.Start(psi);
            }
            catch (Exception)
            {
            }
        }

        private void OpenFileDirectory()
        {
            try
            {
                // Explorer opens the containing folder with the snapshot highlighted; the quotes
                // keep paths with spaces intact.
                string argument = $"/select, \"{FilePath}\"";
                Process.Start("explorer.exe", argument);
            }
            catch (Exception)
            {
            }
        }
    }
}
