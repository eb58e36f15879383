/*
 * Keeps the camera carousel's margins in step with the page width: each time Width changes and the
 * binding context is a CarouselCamerasViewModel, every channel view model gets fresh top, left,
 * panel-height and bang-width values from MarginsForIOS, and the left and right controls get new
 * margins.
 */
using PanCardView;
using Xamarin.Forms;
using CarouselView = PanCardView.CarouselView;

namespace TelreRex.MobileApp.Views
{
    using TelreRex.MobileApp.Services;
    using TelreRex.MobileApp.ViewModels;

    public partial class CarouselCamerasPage
    {
        public CarouselCamerasPage()
        {
            InitializeComponent();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            switch (propertyName)
            {
                case "Width":
                {
                    if (BindingContext is CarouselCamerasViewModel carousel)
                    {
                        // Every entry in Channels must be a CameraDetailPageViewModel; the foreach
                        // cast throws on any other type.
                        foreach (CameraDetailPageViewModel item in carousel.Channels)
                        {
                            item.TopMargin = MarginsForIOS.GetTopMargin();
                            item.LeftMargin = MarginsForIOS.GetLeftMarginPtz();
                            item.HeightPanel = MarginsForIOS.GetHeightPanel();
                            item.WidthBang = MarginsForIOS.GetWidthBang();
                        }

                        LeftControl.Margin = MarginsForIOS.GetLeftMargin();
                        RightControl.Margin = MarginsForIOS.GetRightMargin();
                    }
                }

                    break;
            }
        }
    }
}
