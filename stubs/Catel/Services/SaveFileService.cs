// Stands in for Catel's Catel.Services.SaveFileService.
using System.Threading.Tasks;
using Microsoft.Win32;

namespace Catel.Services;

public class SaveFileService : ISaveFileService
{
    public Task<DetermineSaveFileResult> DetermineFileAsync(DetermineSaveFileContext context) => FileDialogs.ShowAsync(() =>
    {
        var dialog = new SaveFileDialog
        {
            Filter = context.Filter ?? string.Empty,
            FileName = context.FileName ?? string.Empty,
            InitialDirectory = context.InitialDirectory ?? string.Empty,
            CheckFileExists = context.CheckFileExists
        };
        var result = dialog.ShowDialog() == true;
        return new DetermineSaveFileResult { Result = result, FileName = dialog.FileName };
    });
}
