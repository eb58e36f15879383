// Stands in for Catel's Catel.Services.SelectDirectoryService. WPF's folder dialog always offers a new
// folder, whatever ShowNewFolderButton says.
using System.Threading.Tasks;
using Microsoft.Win32;

namespace Catel.Services;

public class SelectDirectoryService : ISelectDirectoryService
{
    public Task<DetermineDirectoryResult> DetermineDirectoryAsync(DetermineDirectoryContext context) => FileDialogs.ShowAsync(() =>
    {
        var dialog = new OpenFolderDialog { InitialDirectory = context.InitialDirectory ?? string.Empty };
        var result = dialog.ShowDialog() == true;
        return new DetermineDirectoryResult { Result = result, DirectoryName = dialog.FolderName };
    });
}
