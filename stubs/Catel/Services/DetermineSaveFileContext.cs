// Stands in for Catel's Catel.Services.DetermineSaveFileContext.
namespace Catel.Services;

public class DetermineSaveFileContext : DetermineFileContext
{
}
