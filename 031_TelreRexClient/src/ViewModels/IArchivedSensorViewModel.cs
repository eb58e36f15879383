/*
 * Closes an archived sensor view model asynchronously, taking one bool argument.
 */
using System.Threading.Tasks;

namespace TelreRex.Client.ViewModels
{
    public interface IArchivedSensorViewModel
    {
        Task CloseViewModelAsync(bool t);
    }
}
