/*
 * Builds the tree children of a video channel. The in-pins and out-pins each get a
 * SynchronizedObservableCollection that mirrors the model's pin list, with a factory-built view
 * model for each pin, and uses the dispatcher. The two collections are chained into one
 * AggregatingObservableCollection, which is exposed read-only as Children. CloseAsync disposes all
 * three before the base close.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Catel.MVVM;
using Catel.Services;
using TelreRex.Configurator.SDK.Models.Channels;
using TelreRex.UICommon;
using TelreRex.UICommon.Collections;
using TelreRex.UICommon.Controls.TreeListView;

namespace TelreRex.Configurator.ViewModels.TreeElements;

public class VideoChannelInTreeViewModel : ChannelInTreeViewModel
{
    public override ReadOnlyObservableCollection<ITreeNodeViewModel> Children { get; }

    private readonly SynchronizedObservableCollection<CameraInPinInTreeViewModel, InPin> _inPinsViewModels;
    private readonly SynchronizedObservableCollection<CameraOutPinInTreeViewModel, OutPin> _outPinsViewModels;
    private readonly AggregatingObservableCollection<ITreeNodeViewModel> _pinsViewModels;
    private readonly IViewModelFactory _viewModelFactory;
    private readonly IDispatcherService _dispatcherService;

    public VideoChannelInTreeViewModel(IVideoChannel model, IViewModelFactory viewModelFactory, IDispatcherService dispatcherService) : base(model)
    {
        _viewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
        _dispatcherService = dispatcherService ?? throw new ArgumentNullException(nameof(dispatcherService));

        // Each InPin in model.InPins becomes a CameraInPinInTreeViewModel created by the factory
        // with that pin as its model; out-pins are handled the same way below.
        _inPinsViewModels = new SynchronizedObservableCollection<CameraInPinInTreeViewModel, InPin>(model.InPins, inPin =>
            _viewModelFactory.CreateViewModel<CameraInPinInTreeViewModel>(inPin), null, _dispatcherService);
        _outPinsViewModels = new SynchronizedObservableCollection<CameraOutPinInTreeViewModel, OutPin>(model.OutPins, outPin =>
            _viewModelFactory.CreateViewModel<CameraOutPinInTreeViewModel>(outPin), null, _dispatcherService);

        _pinsViewModels = new AggregatingObservableCollection<ITreeNodeViewModel>(_inPinsViewModels, _outPinsViewModels);
        Children = new ReadOnlyObservableCollection<ITreeNodeViewModel>(_pinsViewModels);
    }

    protected override Task CloseAsync()
    {
        // These disposals end the mirroring set up in the constructor before the base close runs.
        _inPinsViewModels.Dispose();
        _outPinsViewModels.Dispose();
        _pinsViewModels.Dispose();
        return base.CloseAsync();
    }
}
