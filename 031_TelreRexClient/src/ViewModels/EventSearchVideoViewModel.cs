/*
 * Shows one archive player on the event-search screen and plays recorded video at an event's time.
 * Before InitializeAsync, the caller binds one input-provider marker through UseMarker, for
 * example with UseLogMarker or UseAnalyticsMarker. Initialization then creates the player,
 * switches it to that marker, and writes later player channel changes back to the provider. Drag
 * and drop switches the player's channel and marks it as chosen by hand, and PlayEventArchiveAsync
 * then keeps that channel. Closing disposes the lifetime and detaches and destroys the player.
 */
using System;
using System.Threading.Tasks;

using Catel.MVVM;
using Catel.Windows;
using Catel.Logging;

using GongSolutions.Wpf.DragDrop;

using TelreRex.Client.Models;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;
using TelreRex.UICommon;

namespace TelreRex.Client.ViewModels {
  /// <summary>
  /// 事件查询视频播放视图模型类
  /// </summary>
  public class EventSearchVideoViewModel : ViewModelBase, IDropTarget {
    /// <summary>
    /// 查询数据提供程序属性
    /// </summary>
    [Model]
    public IEventsSearchInputDataProvider InputDataProvider {
      get { return GetValue<IEventsSearchInputDataProvider>(InputDataProviderProperty); }
      set { SetValue(InputDataProviderProperty, value); }
    } 

    /// <summary>
    /// 指令查询数据属性
    /// </summary>
    public static readonly Catel.Data.PropertyData InputDataProviderProperty = RegisterProperty<EventSearchVideoViewModel, IEventsSearchInputDataProvider>(x => x.InputDataProvider);

    /// <summary>
    /// Used only in InitializeAsync to create the player view model.
    /// </summary>
    private IViewModelFactory ViewModelFactory { get; }

    /// <summary>
    /// 选中的频道属性
    /// </summary>
    public ChannelForSearching SelectedChannel {
      get { return GetValue<ChannelForSearching>(SelectedChannelProperty); }
      set { SetValue(SelectedChannelProperty, value); }
    }


    /// <summary>
    /// 选中频道属性
    /// </summary>
    public static readonly Catel.Data.PropertyData SelectedChannelProperty = RegisterProperty<EventSearchVideoViewModel, ChannelForSearching>(x => x.SelectedChannel);


    /// <summary>
    /// 播放器视图模型
    /// </summary>
    public SingleArchivePlayerViewModel ArchivePlayerViewModel {
      get { return GetValue<SingleArchivePlayerViewModel>(ArchivePlayerViewModelProperty); }
      private set { SetValue(ArchivePlayerViewModelProperty, value); }
    }

    /// <summary>
    /// 播放器视图模型属性
    /// </summary>
    public static readonly Catel.Data.PropertyData ArchivePlayerViewModelProperty = RegisterProperty<EventSearchVideoViewModel, SingleArchivePlayerViewModel>(x => x.ArchivePlayerViewModel);

    /// <summary>
    /// 清除单元命令
    /// </summary>
    public Command UnsetCellCommand { get; }

    /// <summary>
    /// 展开单元命令
    /// </summary>
    public Command ExpandCellCommand { get; set; }

    /// <summary>
    /// Its token is passed to record flushing, and it is disposed first when the view model closes.
    /// </summary>
    private readonly Lifetime _lifeTime = new Lifetime();

    /// <summary>
    /// 事件查询视频图形类构造函数
    /// </summary>
    /// <param name="inputDataProvider">  查询数据提供程序 </param>
    /// <param name="viewModelFactory">   Catel视图模型工厂 </param>
    /// <exception cref="ArgumentNullException"></exception>
    public EventSearchVideoViewModel(IEventsSearchInputDataProvider inputDataProvider, IViewModelFactory viewModelFactory) {
      InputDataProvider = inputDataProvider ?? throw new ArgumentNullException(nameof(inputDataProvider));
      ViewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
      UnsetCellCommand = new Command(ExecuteUnsetCellCommand, CanClearCell);
    }


    /// <summary>
    /// 转换到构成对象
    /// </summary>
    /// <param name="marker">  标识对象 </param>
    public void SwitchTo(Marker marker) {
      // Needs InitializeAsync to have run, because the player is null before that and after
      // CloseAsync.
      ArchivePlayerViewModel.SwitchTo(marker);
    }

    /// <summary>
    /// Reads and writes whichever provider property UseMarker bound. If UseMarker was never called,
    /// the delegates are null and any access throws.
    /// </summary>
    private Marker Marker {
      get { return _getMarker.Invoke(InputDataProvider); }
      set { _setMarker.Invoke(InputDataProvider, value); }
    }

    private bool CanClearCell() {
      return true;
    }


    /// <summary>
    /// 异步初始化
    /// </summary>
    protected override Task InitializeAsync() {
      // The player is created here rather than in the constructor, so ArchivePlayerViewModel stays
      // null until initialization.
      ArchivePlayerViewModel = ViewModelFactory.CreateViewModel<SingleArchivePlayerViewModel>();
      ArchivePlayerViewModel.PropertyChanged += ArchivePlayerViewModel_PropertyChanged;
      // The handler is subscribed first, so any ChannelMarker change raised by this switch is also
      // written back.
      ArchivePlayerViewModel.SwitchTo(Marker);
      return base.InitializeAsync();
    }

    private void ArchivePlayerViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
      // Only ChannelMarker changes are copied, which keeps the bound provider marker equal to the
      // player's channel.
      if (e.PropertyName == nameof(ArchivePlayerViewModel.ChannelMarker))
        Marker = ArchivePlayerViewModel.ChannelMarker;
    }

    /// <summary>
    /// Closes this instance
    /// </summary>
    /// <returns>  Task. </returns>
    protected override Task CloseAsync() {
      _lifeTime.Dispose();
      // This is null when the view model closes without having been initialized.
      if (ArchivePlayerViewModel is not null) {
        ArchivePlayerViewModel.PropertyChanged -= ArchivePlayerViewModel_PropertyChanged;
        ArchivePlayerViewModel.Destroy();
        ArchivePlayerViewModel = null;
      }
      return base.CloseAsync();
    }

    void IDropTarget.DragOver(IDropInfo dropInfo) {
      // Both accepted payload types get the same highlight and copy-or-move effect. Any other data
      // leaves the drop info unchanged.
      if (dropInfo.Data is TelreRex.Client.SDK.IServerChannel dragChannel && ServerChannelHelper.CanAddChannelInUserListNoAdam(dragChannel)) {
        dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
        dropInfo.Effects = System.Windows.DragDropEffects.Copy | System.Windows.DragDropEffects.Move;
      }
      else if (dropInfo.Data is TelreRex.Client.SDK.Events.ChannelForSearching) {
        dropInfo.DropTargetAdorner = DropTargetAdorners.Highlight;
        dropInfo.Effects = System.Windows.DragDropEffects.Copy | System.Windows.DragDropEffects.Move;
      }
    }

    void IDropTarget.Drop(IDropInfo dropInfo) {
      if (dropInfo.Data is IServerChannel dragChannel && ServerChannelHelper.CanAddChannelInUserListNoAdam(dragChannel)) {
        ArchivePlayerViewModel.SwitchTo(dragChannel.Marker);
      }
      else if (dropInfo.Data is TelreRex.Client.SDK.Events.ChannelForSearching channelForSearching) {
        ArchivePlayerViewModel.SwitchTo(channelForSearching.Marker);
      }
      // Set after every drop, even one whose data matched neither branch. Later event playback
      // then keeps this channel instead of switching.
      _channelSelectedManually = true;
    }

    /// <summary>
    /// Because &amp;&amp; binds tighter than ||, this reads as (both markers non-null and equal by
    /// ==) or a manual choice. For example, after a drop CanPlay is true whatever channel the event
    /// names.
    /// </summary>
    bool CanPlay => ArchivePlayerViewModel?.ChannelMarker != null && _requiredChannelMarker != null && ArchivePlayerViewModel?.ChannelMarker == _requiredChannelMarker || _channelSelectedManually;

    /// <summary>
    /// Get a value indicating whether this instance is empty.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is empty; otherwise, <c>false</c>.
    /// </value>
    public bool IsEmpty => ArchivePlayerViewModel?.ChannelMarker == null;

    private void ExecuteUnsetCellCommand() {
      ArchivePlayerViewModel.ClearCell();
      // Clearing removes the manual choice, so the next event can switch the player to its own
      // channel.
      _channelSelectedManually = false;
    }

    /// <summary>
    /// Blocks overlapping PlayEventArchiveAsync calls and is reset in that method's finally block.
    /// </summary>
    private bool _isPlayEventArchiveAction = false;
    /// <summary>
    /// Holds the channel of the latest non-server event, which CanPlay compares with the player's
    /// marker.
    /// </summary>
    private Marker _requiredChannelMarker = null;
    private bool _channelSelectedManually = false;

    /// <summary>
    /// Plays the event archive asynchronous.
    /// </summary>
    /// <param name="channelMarker">The channel marker.</param>
    /// <param name="timestamp">The timestamp.</param>
    /// <returns>Task.</returns>
    /// <exception cref="ArgumentNullException">channelMarker</exception>
    public async Task PlayEventArchiveAsync(Marker channelMarker, DateTime timestamp) {
      if (channelMarker == null) {
        throw new ArgumentNullException(nameof(channelMarker));
      }

      // A call that arrives while an earlier one is still awaiting returns at once. The flag is
      // raised only for non-server markers, so server-marker calls never block later ones.
      if (_isPlayEventArchiveAction) {
        return;
      }

      try {
        // For a server marker there is no pause or channel switch, and the current player is only
        // rewound.
        if (!channelMarker.IsServerMarker()) {
          _isPlayEventArchiveAction = true;
          _requiredChannelMarker = channelMarker;
          // Pausing first stops the current video before a possible switch and rewind.
          this.ArchivePlayerViewModel.ArchivePlayer?.Pause();
          // Switches only when the player is not already on the requested channel and no channel
          // was chosen by hand.
          if (!CanPlay) {
            ArchivePlayerViewModel.SwitchTo(channelMarker);
          }
        }

        await RewindAndPlayEventArchiveAsync(timestamp).ConfigureAwait(false);
      }
      finally {
        _isPlayEventArchiveAction = false;
      }
    }

    private async Task RewindAndPlayEventArchiveAsync(DateTime eventTimeStamp) {
      // Records are flushed for the event time first. Rewind and play happen only when the flush
      // returns true, so false leaves the player where it was.
      var hasNotify = await ArchivePlayerViewModel.FlushRecordsIfNeededAsync(eventTimeStamp, _lifeTime.Token).ConfigureAwait(true);
      if (hasNotify) {
        var archivePlayer = ArchivePlayerViewModel.ArchivePlayer;
        archivePlayer?.RewindToPosition(eventTimeStamp);
        archivePlayer?.Play();
      }
    }


    /// <summary>
    /// Uses the marker.
    /// </summary>
    /// <param name="getMarker">The get marker.</param>
    /// <param name="setMarker">The set marker.</param>
    public void UseMarker(Func<IEventsSearchInputDataProvider, Marker> getMarker, Func<IEventsSearchInputDataProvider, Marker, Marker> setMarker) {
      // Must run before InitializeAsync. The Marker property ignores the setter's return value.
      _getMarker = getMarker;
      _setMarker = setMarker;
    }

    private Func<IEventsSearchInputDataProvider, Marker> _getMarker;
    private Func<IEventsSearchInputDataProvider, Marker, Marker> _setMarker;

  }


  /// <summary>
  /// Extension helpers that bind the view model to the provider's LogMarker or AnalyticsMarker
  /// through UseMarker.
  /// </summary>
  public static class EventSearchVideoEx {
    /// <summary>
    /// Uses the log marker.
    /// </summary>
    /// <param name="viewModel">视图模型 </param>
    /// <exception cref="ArgumentNullException">viewModel</exception>
    public static void UseLogMarker(this EventSearchVideoViewModel viewModel) {
      if (viewModel == null) {
        throw new ArgumentNullException(nameof(viewModel));
      }
      // The assignment lambda returns the assigned value, which fits the setter's Func signature.
      viewModel.UseMarker(x => x.LogMarker, (x, value) => x.LogMarker = value);
    }

    /// <summary>
    /// Uses the analytics marker.
    /// </summary>
    /// <param name="viewModel">视图模型 </param>
    /// <exception cref="ArgumentNullException">viewModel</exception>
    public static void UseAnalyticsMarker(this EventSearchVideoViewModel viewModel) {
      if (viewModel == null) {
        throw new ArgumentNullException(nameof(viewModel));
      }
      viewModel.UseMarker(x => x.AnalyticsMarker, (x, value) => x.AnalyticsMarker = value);
    }
  }


}
