/*
 * Search view model that is activated and deactivated asynchronously and tracks first and ongoing
 * searches. It also hands out commands that connect or disconnect a server channel.
 */
using Catel.MVVM;
using TelreRex.Client.SDK;
using System.Threading.Tasks;

namespace TelreRex.Client.ViewModels
{
    public interface ISearchViewModel : IViewModel
    {
        bool IsSearchingFirstTime { get; set; }

        bool IsSearchingAtMoment { get; }

        Task ActivateAsync();

        Task DeactivateAsync();

        Command<IServerChannel> GetChannelConnectCommand();

        Command<IServerChannel> GetChannelDisconnectCommand();

    }
}
