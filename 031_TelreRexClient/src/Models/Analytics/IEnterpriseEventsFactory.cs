/*
 * Declares one asynchronous, cancellable conversion from the enterprise hub's NewEventDescription
 * into an EnterpriseEventViewModel.
 */
using System.Threading;
using System.Threading.Tasks;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;
using static TelreRex.Enterprise.SDK.API.EventsHandlingHub;

namespace TelreRex.Client.Models.Analytics
{
    public interface IEnterpriseEventsFactory
    {
        Task<EnterpriseEventViewModel> CreateEventAsync(NewEventDescription @event, CancellationToken cancellationToken);
    }
}
