// Stands in for Catel's Catel.Services.OpenFileService.
using System.Threading.Tasks;
using Microsoft.Win32;

namespace Catel.Services;

public class OpenFileService : IOpenFileService
{
    public Task<DetermineOpenFileResult> DetermineFileAsync(DetermineOpenFileContext context) => FileDialogs.ShowAsync(() =>
    {
        var dialog = new OpenFileDialog
        {
            Filter = context.Filter ?? string.Empty,
            FileName = context.FileName ?? string.Empty,
            InitialDirectory = context.InitialDirectory ?? string.Empty,
            CheckFileExists = context.CheckFileExists,
            Multiselect = context.IsMultiSelect,
            Title = context.Title
        };
        var result = dialog.ShowDialog() == true;
        return new DetermineOpenFileResult { Result = result, FileName = dialog.FileName, FileNames = dialog.FileNames };
    });
}
