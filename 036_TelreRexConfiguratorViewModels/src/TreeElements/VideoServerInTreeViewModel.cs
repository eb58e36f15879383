/*
 * Gives a video server its tree children. Each channel in the server's VideoChannels list is
 * mirrored as a factory-created VideoChannelInTreeViewModel in a SynchronizedObservableCollection
 * that uses the dispatcher, and that collection is exposed read-only as Children. CloseAsync
 * disposes the collection before the base close. The category label is the localized video-servers
 * name.
 */
using Catel.MVVM;
using Catel.Services;
using TelreRex.Configurator.SDK;
using TelreRex.Configurator.SDK.Models.Channels;
using TelreRex.Configurator.SDK.Models.Servers;
using TelreRex.UICommon;
using TelreRex.UICommon.Controls.TreeListView;
using System.Collections.ObjectModel;

namespace TelreRex.Configurator.ViewModels.TreeElements;

public class VideoServerInTreeViewModel : ServerInTreeViewModel
{
    public override string CategoryName => Localization.VideoServersName;

    public override ReadOnlyObservableCollection<ITreeNodeViewModel> Children { get; }

    private readonly IViewModelFactory _viewModelFactory;
    private readonly IDispatcherService _dispatcherService;
    private readonly SynchronizedObservableCollection<ITreeNodeViewModel, IVideoChannel> _channelsViewModels;

    public VideoServerInTreeViewModel(IVideoServer videoServer, IViewModelFactory viewModelFactory, IDispatcherService dispatcherService) : base(videoServer)
    {
        _viewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
        _dispatcherService = dispatcherService ?? throw new ArgumentNullException(nameof(dispatcherService));

        // The chained assignment stores the collection in the field, so CloseAsync can dispose it,
        // and in a local that is used to build Children.
        var channelsViewModels = _channelsViewModels = new SynchronizedObservableCollection<ITreeNodeViewModel, IVideoChannel>(videoServer.VideoChannels,
            channel => _viewModelFactory.CreateViewModel<VideoChannelInTreeViewModel>(channel), null, _dispatcherService);

        Children = new ReadOnlyObservableCollection<ITreeNodeViewModel>(channelsViewModels);
    }

    protected override async Task CloseAsync()
    {
        _channelsViewModels.Dispose();
        await base.CloseAsync();
    }
}
