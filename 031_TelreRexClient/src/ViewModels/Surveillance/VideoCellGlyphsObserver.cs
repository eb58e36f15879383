/*
 * Keeps a list of glyph view models in step with a collection of glyph descriptors. Whenever the
 * descriptors or the provider's enabled channels change, Sync destroys view models whose
 * descriptor is gone and creates ones for new descriptors whose model can be found. It then pushes
 * the current model into every view model. Each created view model gets the shared remove command
 * and, if diagnosable, a diagnostic watch that is disposed with it. Dispose unsubscribes and
 * destroys everything.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Catel.MVVM;
using TelreRex.Client.SDK;
using TelreRex.UICommon;

namespace TelreRex.Client.ViewModels.Surveillance
{
    public class VideoCellGlyphsObserver : IDisposable
    {
        /// <summary>
        /// Acts as the source of truth; it is only read here.
        /// </summary>
        private readonly ReadOnlyObservableCollection<VideoCellGlyphDescriptor> _descriptors;
        
        /// <summary>
        /// Maps each descriptor that got a view model to that view model and its diagnostic watch,
        /// which may be null.
        /// </summary>
        private readonly Dictionary<VideoCellGlyphDescriptor, (IGlyphViewModel viewModel, IDisposable diagnostic)> _viewModels;
        private readonly IChannelsProvider _channelsProvider;
        private readonly IViewModelFactory _viewModelFactory;
        private readonly IDiagnosticTarget _diagnosticTarget;
        private readonly Command<IGlyphViewModel> _removeGlyphCommand;
        /// <summary>
        /// Holds the dispatcher of the constructing thread; Dispose clears ViewModels through it.
        /// </summary>
        private readonly System.Windows.Threading.Dispatcher _dispatcher;

        private readonly ObservableCollection<IGlyphViewModel> _viewModelsObservable;

        public ReadOnlyObservableCollection<IGlyphViewModel> ViewModels { get; }
        
        public VideoCellGlyphsObserver(
            ReadOnlyObservableCollection<VideoCellGlyphDescriptor> descriptors,
            IChannelsProvider channelsProvider,
            IViewModelFactory viewModelFactory,
            IDiagnosticTarget diagnosticTarget,
            Command<IGlyphViewModel> removeGlyphCommand)
        {
            _descriptors = descriptors ?? throw new ArgumentNullException(nameof(descriptors));
            _channelsProvider = channelsProvider ?? throw new ArgumentNullException(nameof(channelsProvider));
            _viewModelFactory = viewModelFactory ?? throw new ArgumentNullException(nameof(viewModelFactory));
            _diagnosticTarget = diagnosticTarget ?? throw new ArgumentNullException(nameof(diagnosticTarget));
            _removeGlyphCommand = removeGlyphCommand ?? throw new ArgumentNullException(nameof(removeGlyphCommand));

            _viewModels = new Dictionary<VideoCellGlyphDescriptor, (IGlyphViewModel, IDisposable)>();
            _dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            
            _viewModelsObservable = new ObservableCollection<IGlyphViewModel>();
            ViewModels = new ReadOnlyObservableCollection<IGlyphViewModel>(_viewModelsObservable);

            ((INotifyCollectionChanged)_descriptors).CollectionChanged += OnGlyphsDescriptorsChanged;
            ((INotifyCollectionChanged)_channelsProvider.EnabledChannels).CollectionChanged += OnEnabledChannelsChanged;
            
            // Builds the initial list before any change event arrives.
            Sync();
        }

        private void OnGlyphsDescriptorsChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            Sync();
        }

        private void OnEnabledChannelsChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            Sync();
        }

        private void Sync()
        {
            SynchronizeDescriptorsAndViewModels();
            UpdateViewModels();
        }
        
        private void SynchronizeDescriptorsAndViewModels()
        {
            //
            // Удаляем
            //
            var removedViewModels = _viewModels.Where(item => !_descriptors.Contains(item.Key)).ToArray();
            
            //
            // Добавляем
            //
            var addedDescriptors = _descriptors.Except(_viewModels.Keys).ToArray();

            //
            // Уничтожаем ушедшие viewModel-и
            //
            foreach (var removedViewModel in removedViewModels)
            {
                // The removed and added sets above are materialized with ToArray first, because
                // changing the dictionary while enumerating it throws.
                _viewModels.Remove(removedViewModel.Key);
                _viewModelsObservable.Remove(removedViewModel.Value.viewModel);
                removedViewModel.Value.diagnostic?.Dispose();
                CatelViewModelHelper.Destroy(removedViewModel.Value.viewModel);
            }

            //
            // Создаём новые
            //
            foreach (VideoCellGlyphDescriptor addedDescriptor in addedDescriptors)
            {
                // A descriptor whose model is not found, or for which the factory returns null,
                // stays unmapped and is retried on the next Sync.
                if (addedDescriptor.TryFindModel(_channelsProvider, out var addedModel))
                {
                    var addedViewModel = (IGlyphViewModel)_viewModelFactory.CreateViewModel(addedDescriptor.ViewModelType,
                        addedModel, null);
                    if (addedViewModel != null)
                    {
                        addedViewModel.RemoveGlyphCommand = _removeGlyphCommand;
                        var addedDiagnosable = addedViewModel as IDiagnosable;
                        // Only view models implementing IDiagnosable get a watch; the others store
                        // null.
                        var glyphDiagnosticWatcher = addedDiagnosable == null ? null : _diagnosticTarget.Watch(addedDiagnosable.Diagnostic);
                        _viewModels.Add(addedDescriptor, (addedViewModel, glyphDiagnosticWatcher));
                        _viewModelsObservable.Add(addedViewModel);
                    }
                }
            }
        }

        private void UpdateViewModels()
        {
            // This runs after the add/remove pass, so new view models also receive UpdateModel
            // right after creation. Those whose model is no longer found keep their last model.
            foreach (var (addedDescriptor, (viewModel, _)) in _viewModels)
            {
                if (addedDescriptor.TryFindModel(_channelsProvider, out var model))
                {
                    viewModel.UpdateModel(model);
                }
            }
        }
        
        public void Dispose()
        {
            ((INotifyCollectionChanged)_channelsProvider.EnabledChannels).CollectionChanged -= OnEnabledChannelsChanged;
            ((INotifyCollectionChanged)_descriptors).CollectionChanged -= OnGlyphsDescriptorsChanged;
            
            // The map is snapshotted and cleared before destruction, so the loop below works on a
            // stable copy.
            var viewModels = _viewModels.Values.ToArray();
            _viewModels.Clear();
            
            // ViewModels is cleared synchronously on the captured dispatcher's thread, whichever
            // thread calls Dispose.
            _dispatcher.Invoke(new Action(_viewModelsObservable.Clear));

            foreach (var (viewModel, diagnosticHandler) in viewModels)
            {
                diagnosticHandler?.Dispose();
                CatelViewModelHelper.Destroy(viewModel);
            }
        }
    }
}
