/*
 * View model shown after a successful MKV export. It exposes the output folder and two commands:
 * one plays the file with its associated program, the other opens Explorer with the file selected.
 */
#nullable enable
using System.Diagnostics;
using System.IO;
using Catel.MVVM;

namespace TelreRex.Client.ViewModels
{
    public class MkvExportSuccessResultTemplateViewModel : ViewModelBase
    {
        public MkvExportSuccessResultTemplateViewModel(string filePath)
        {
            FilePath = filePath ?? throw new ArgumentNullException(nameof(filePath));
            // GetDirectoryName returns null for a root path such as C:\, and that is reported as
            // an ArgumentNullException on filePath.
            FileDirectory = Path.GetDirectoryName(filePath) ?? throw new ArgumentNullException(nameof(filePath));

            OpenFileDirectoryCommand = new Command(OpenFileDirectory);
            PlayFileCommand = new Command(PlayFile);
        }

        public string FileDirectory { get; }

        private string FilePath { get; }

        public Command OpenFileDirectoryCommand { get; }
        public Command PlayFileCommand { get; }

        private void PlayFile()
        {
            // UseShellExecute lets the shell open the file with its associated program instead of
            // running it as an executable.
            ProcessStartInfo psi = new ProcessStartInfo
            {
                FileName = FilePath,
                UseShellExecute = true
            };
            // Any failure to start the program is swallowed, so the command then does nothing
            // visible.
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
                // The /select switch makes Explorer open the containing folder with the file
                // highlighted; the quotes keep paths with spaces in one argument.
                string argument = $"/select, \"{FilePath}\"";
                Process.Start("explorer.exe", argument);
            }
            catch (Exception)
            {
            }
        }
    }
}
