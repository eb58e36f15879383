// Stands in for Catel's Catel.Services.ISelectDirectoryService.
using System.Threading.Tasks;

namespace Catel.Services;

public interface ISelectDirectoryService
{
    Task<DetermineDirectoryResult> DetermineDirectoryAsync(DetermineDirectoryContext context);
}
