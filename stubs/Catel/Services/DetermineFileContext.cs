// Stands in for Catel's Catel.Services.DetermineFileContext: what a file dialog starts with.
namespace Catel.Services;

public abstract class DetermineFileContext
{
    public string Filter { get; set; }

    public string FileName { get; set; }

    public string InitialDirectory { get; set; }

    public bool CheckFileExists { get; set; }

    public string Title { get; set; }
}
