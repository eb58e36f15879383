using System.Windows.Media.Imaging;
using Catel.MVVM;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Services.BackgroundTaskService;
using TelreRex.Play.Rendering;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// A cell of a layout that shows no channel: it takes no player, plays no sound and has no frame.
    /// </summary>
    public class VideoCellStubViewModel : VideoCellBaseViewModel
    {
        public VideoCellStubViewModel(
            VideoCell videoCell,
            IAppOptions appOptions,
            ITitleOptions titleOptions,
            IVideoOptions videoOptions,
            IViewModelFactory viewModelFactory,
            IChannelsProvider channelsProvider,
            IBackgroundTaskService backgroundTaskService,
            IChannelDisplaySettingsService channelDisplaySettingsService,
            IVideoModesService videoModesService)
            : base(videoCell, appOptions, titleOptions, videoOptions, viewModelFactory, channelsProvider,
                backgroundTaskService, channelDisplaySettingsService, videoModesService)
        {
        }

        public override void SetPlayer(IVideoPlayer player)
        {
        }

        protected override Snapshot<BitmapSource> GetFrameSnapshot() => null;

        protected override void StartAudio()
        {
        }

        protected override void StopAudio()
        {
        }

        protected override void Unsubscribe()
        {
        }

        protected override void Subscribe()
        {
        }
    }
}
