// Stands in for Catel's Catel.Services.DetermineOpenFileContext.
namespace Catel.Services;

public class DetermineOpenFileContext : DetermineFileContext
{
    public bool IsMultiSelect { get; set; }
}
