/*
 * Selected-map view model that shows cameras and pins through the "virtual" camera and pin view
 * model types. As in the real-objects variant, the model collections Cameras and Pins are wrapped
 * in ObservableViewModelCollection with a factory callback and a destroy callback for each
 * element. Here the destroy callbacks are named static methods rather than lambdas. The camera
 * factory does not create zone points. CloseAsync empties and disposes both wrappers before the
 * base class closes.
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

namespace TelreRex.ObjectMap.ViewModels
{
    public class SelectedMapWithVirtualObjectsViewModel : SelectedMapViewModel
    {
        ObservableViewModelCollection<ObjectMapCameraViewModel, ObjectMapCamera> _camerasVM;

        ObservableViewModelCollection<ObjectMapPinViewModel, ObjectMapPin> _pinsVM;

        private readonly IViewModelFactory _viewModelFactory;

        public override ObservableCollection<ObjectMapCameraViewModel> CamerasVM => _camerasVM;

        public override ObservableCollection<ObjectMapPinViewModel> PinsVM => _pinsVM;
        public SelectedMapWithVirtualObjectsViewModel(ObjectMap map, IViewModelFactory viewModelFactory, IDialogService dialogService) : base(map, viewModelFactory,
            dialogService)
        {
            _viewModelFactory = viewModelFactory;

            // Each wrapper gets the model collection, a factory that builds a virtual view model,
            // and a static method that destroys it.
            _camerasVM = new(Cameras, CreateCameraViewModel, DeleteCameraViewModel);
            _pinsVM = new(Pins, CreatePinViewModel, DeletePinViewModel);
        }

       
                
        protected override Task CloseAsync()
        {
            // Both wrappers are released before base.CloseAsync, pins first and then cameras.
            _pinsVM.Clear();
            _pinsVM.Dispose();

            _camerasVM.Clear();
            _camerasVM.Dispose();

            return base.CloseAsync();
        }

        private ObjectMapCameraViewModel CreateCameraViewModel(ObjectMapCamera model)
        {
            var viewModel = _viewModelFactory.CreateViewModel<ObjectMapVirtualCameraViewModel>(model);
            // InitImage runs before the image's pixel width and height are read.
            SelectedMap.InitImage();
            // Unlike the real-camera factory, this one leaves ZonePoints as they are.
            viewModel.InitializeFromImage(SelectedMap.Image.PixelWidth, SelectedMap.Image.PixelHeight);
            return viewModel;
        }


        private ObjectMapPinViewModel CreatePinViewModel(ObjectMapPin model)
        {
            var viewModel = _viewModelFactory.CreateViewModel<ObjectMapVirtualPinViewModel>(model);
            SelectedMap.InitImage();
            viewModel.InitializeFromImage(SelectedMap.Image.PixelWidth, SelectedMap.Image.PixelHeight);
            return viewModel;
        }

        /// <summary>
        /// Static because it needs no instance state, only the Catel helper.
        /// </summary>
        private static void DeleteCameraViewModel(ObjectMapCameraViewModel viewModel) => CatelViewModelHelper.Destroy(viewModel);

        private static void DeletePinViewModel(ObjectMapPinViewModel viewModel) => CatelViewModelHelper.Destroy(viewModel);
    }
}
