/*
 * Turns the archive player into a single-frame viewer: when the archive player's Position changes
 * while it is paused it starts playing, and the next frame the cell renders raises FrameRendering,
 * which pauses it again. Create moves the Position handler around base.Create,
 * CreateVideoCellViewModel moves the FrameRendering handler to each new cell, and OnDisposeAsync
 * removes both.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Catel.MVVM;
using TelreRex.Client;
using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Services.BackgroundTaskService;
using TelreRex.Client.ViewModels;
using TelreRex.Play.Rendering;

namespace TelreRex.Reports.HeatMaps.ViewModels
{
  internal class OneFrameArchivePlayerViewModel : SingleArchivePlayerViewModel
  {
    /// <summary>
    /// The one cell whose FrameRendering is handled; each new cell replaces it after the old one's
    /// handler is removed.
    /// </summary>
    private OneFrameArchiveCellViewModel _cellViewModel;

    public OneFrameArchivePlayerViewModel(IGridControllerFactory gridControllerFactory,
      IViewModelFactory viewModelFactory) : base(gridControllerFactory, viewModelFactory)
    { }

    protected override Task OnDisposeAsync()
    {
      if (_cellViewModel != null)
      {
        _cellViewModel.FrameRendering -= CellViewModel_FrameRendering;
      }
      UnsubscribeByArchivePlayer();
      return base.OnDisposeAsync();
    }

    protected override ArchiveVideoCellViewModel CreateVideoCellViewModel(VideoCell model)
    {
      if (_cellViewModel != null)
      {
        _cellViewModel.FrameRendering -= CellViewModel_FrameRendering;
      }

      _cellViewModel = ViewModelFactory.CreateViewModel<OneFrameArchiveCellViewModel>(model);
      _cellViewModel.VideoOptions = CustomVideoOptions.ForArchive(_cellViewModel.VideoOptions);
      _cellViewModel.TitleOptions = CustomTitleOptions.ForArchive(_cellViewModel.TitleOptions);
      _cellViewModel.FrameRendering += CellViewModel_FrameRendering;
      return _cellViewModel;
    }

    private class OneFrameArchiveCellViewModel : ArchiveVideoCellViewModel
    {
      private readonly object _drawLocker = new object();

      public event EventHandler FrameRendering;

      /// <summary>
      /// Reports int.MaxValue in both dimensions rather than a measured size.
      /// </summary>
      public override Size DesiredFrameSize
      {
        get { return new Size(int.MaxValue, int.MaxValue); }
      }

      public OneFrameArchiveCellViewModel(VideoCell videoCell, ITitleOptions titleOptions, IAppOptions appOptions,
        IViewModelFactory viewModelFactory, IVideoOptions videoOptions, IServerProvider serverProvider,
        IChannelsProvider channelsProvider, IBackgroundTaskProvider backgroundTaskProvider, IChannelDisplaySettingsService channelDisplaySettingsService, IVideoModesService videoModesService) : base(videoCell, titleOptions,
        appOptions, viewModelFactory, videoOptions, serverProvider, channelsProvider, backgroundTaskProvider, channelDisplaySettingsService, videoModesService)
      {
        UseTimeGap = false;
      }

      /// <summary>
      /// The lock serialises concurrent updates, so each frame is applied and its event raised, and
      /// the pause runs, before another frame can be applied.
      /// </summary>
      public override void Update(FrameRenderingData<BitmapSource> data)
      {
        lock (_drawLocker)
        {
          base.Update(data);
          FrameRendering?.Invoke(this, EventArgs.Empty);
        }
      }
    }

    /// <summary>
    /// Removing the handler before base.Create and adding it after keeps one handler attached, and
    /// if ArchivePlayer changes during base.Create, the old player is released and the new one is
    /// watched.
    /// </summary>
    protected override TelreRex.Client.ViewModels.VideoCellBaseViewModel Create(VideoCell model)
    {
      UnsubscribeByArchivePlayer();
      var cell = base.Create(model);
      SubscribeByArchivePlayer();
      return cell;
    }

    private void SubscribeByArchivePlayer()
    {
      if (ArchivePlayer != null)
      {
        ArchivePlayer.PropertyChanged += ArchivePlayer_PropertyChanged;
      }
    }

    private void ArchivePlayer_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == nameof(ArchivePlayer.Position))
      {
        OnPlayerPositionChanged();
      }
    }

    private void UnsubscribeByArchivePlayer()
    {
      if (ArchivePlayer != null)
      {
        ArchivePlayer.PropertyChanged -= ArchivePlayer_PropertyChanged;
      }
    }

    /// <summary>
    /// A position change during playback is ignored; only a paused player is started, so one frame
    /// is fetched for the new position.
    /// </summary>
    private void OnPlayerPositionChanged()
    {
      if (ArchivePlayer.IsPlaying)
      {
        return;
      }
      ArchivePlayer.Play();
    }

    /// <summary>
    /// Pausing after each rendered frame is what holds the view on a single frame.
    /// </summary>
    private void CellViewModel_FrameRendering(object sender, EventArgs e)
    {
      ArchivePlayer.Pause();
    }
  }
}
