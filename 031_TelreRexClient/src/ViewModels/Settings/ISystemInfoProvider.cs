/*
 * Fetches SystemInfo asynchronously, without a cancellation token.
 */
using System.Threading.Tasks;

namespace TelreRex.Client.ViewModels.Settings
{
    public interface ISystemInfoProvider
    {
        Task<SystemInfo> GetAsync();
    }
}
