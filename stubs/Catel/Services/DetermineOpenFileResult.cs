// Stands in for Catel's Catel.Services.DetermineOpenFileResult: Result is false when the user cancelled.
namespace Catel.Services;

public class DetermineOpenFileResult
{
    public bool Result { get; init; }

    public string FileName { get; init; }

    public string[] FileNames { get; init; }
}
