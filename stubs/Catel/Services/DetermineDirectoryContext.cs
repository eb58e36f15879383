// Stands in for Catel's Catel.Services.DetermineDirectoryContext.
namespace Catel.Services;

public class DetermineDirectoryContext
{
    public string InitialDirectory { get; set; }

    public bool ShowNewFolderButton { get; set; }
}
