// Stands in for Catel's Catel.Services.ISaveFileService.
using System.Threading.Tasks;

namespace Catel.Services;

public interface ISaveFileService
{
    Task<DetermineSaveFileResult> DetermineFileAsync(DetermineSaveFileContext context);
}
