// Stands in for Catel's Catel.Services.DetermineSaveFileResult: Result is false when the user cancelled.
namespace Catel.Services;

public class DetermineSaveFileResult
{
    public bool Result { get; init; }

    public string FileName { get; init; }
}
