/*
 * Selected-map view model that shows cameras and pins through the "real" camera and pin view model
 * types. The constructor wraps the model collections Cameras and Pins in
 * ObservableViewModelCollection and passes a factory callback that builds each view model, plus a
 * callback that destroys it through CatelViewModelHelper. Each factory loads the map image and
 * sizes the view model from its pixel dimensions. CloseAsync empties and disposes both wrappers
 * before the base class closes.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Catel.Data;
using Catel.MVVM;
using Catel.Services;
using Catel.Threading;
using TelreRex.Client.Models;
using TelreRex.UICommon;
using ClientResources = TelreRex.Client.Localization.Global;
using System.Windows.Controls;
using Catel.Logging;
using TelreRex.ClientCore;
using TelreRex.Client.SDK;

namespace TelreRex.ObjectMap.ViewModels
{
    public class SelectedMapWithRealObjectsViewModel : SelectedMapViewModel
    {
        ObservableViewModelCollection<ObjectMapCameraViewModel, ObjectMapCamera> _camerasVM;
        ObservableViewModelCollection<ObjectMapPinViewModel, ObjectMapPin> _pinsVM;

        private readonly IViewModelFactory _viewModelFactory;

        public override ObservableCollection<ObjectMapCameraViewModel> CamerasVM => _camerasVM;

        public override ObservableCollection<ObjectMapPinViewModel> PinsVM => _pinsVM;

        public SelectedMapWithRealObjectsViewModel(ObjectMap map, IViewModelFactory viewModelFactory, IDialogService dialogService,
            IChannelsProvider channelsProvider) : base(map, viewModelFactory,
            dialogService)
        {
            _viewModelFactory = viewModelFactory;

            // The lambda callbacks destroy each view model through the Catel helper.
            _camerasVM = new(Cameras, CreateCameraViewModel, viewModel => CatelViewModelHelper.Destroy(viewModel));
            _pinsVM = new(Pins, CreatePinViewModel, viewModel => CatelViewModelHelper.Destroy(viewModel));
        }


        protected override Task CloseAsync()
        {
            // Pins and then cameras are cleared and disposed before base.CloseAsync runs.
            _pinsVM.Clear();
            _pinsVM.Dispose();

            _camerasVM.Clear();
            _camerasVM.Dispose();

            return base.CloseAsync();
        }

        private ObjectMapCameraViewModel CreateCameraViewModel(ObjectMapCamera model)
        {
            var viewModel = _viewModelFactory.CreateViewModel<ObjectMapRealCameraViewModel>(model);
            // InitImage runs first so that Image and its pixel size can be read on the next line.
            SelectedMap.InitImage();
            // The view model gets the map image's width and height in pixels.
            viewModel.InitializeFromImage(SelectedMap.Image.PixelWidth, SelectedMap.Image.PixelHeight);

            // A camera without zone points gets them created while its view model is built, and
            // this changes the model itself.
            if (model.ZonePoints == null)
            {
                model.CreateZonePoints();
            }

            return viewModel;
        }


        private ObjectMapPinViewModel CreatePinViewModel(ObjectMapPin model)
        {
            var viewModel = _viewModelFactory.CreateViewModel<ObjectMapRealPinViewModel>(model);
            SelectedMap.InitImage();
            viewModel.InitializeFromImage(SelectedMap.Image.PixelWidth, SelectedMap.Image.PixelHeight);
            return viewModel;
        }
    }
}
