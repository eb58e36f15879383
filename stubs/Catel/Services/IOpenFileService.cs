// Stands in for Catel's Catel.Services.IOpenFileService.
using System.Threading.Tasks;

namespace Catel.Services;

public interface IOpenFileService
{
    Task<DetermineOpenFileResult> DetermineFileAsync(DetermineOpenFileContext context);
}
