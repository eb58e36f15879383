using System.Collections.ObjectModel;

namespace TelreRex.MobileApp.ViewModels
{
    /// <summary>
    /// The cameras that the carousel page swipes through.
    /// </summary>
    public class CarouselCamerasViewModel
    {
        public ObservableCollection<CameraDetailPageViewModel> Channels { get; } = new ObservableCollection<CameraDetailPageViewModel>();
    }
}
