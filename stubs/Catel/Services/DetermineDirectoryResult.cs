// Stands in for Catel's Catel.Services.DetermineDirectoryResult: Result is false when the user cancelled.
namespace Catel.Services;

public class DetermineDirectoryResult
{
    public bool Result { get; init; }

    public string DirectoryName { get; init; }
}
