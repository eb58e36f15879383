using Xamarin.Forms;

namespace TelreRex.MobileApp.ViewModels
{
    /// <summary>
    /// One camera's page in the carousel; the page sets its margins whenever its width changes.
    /// </summary>
    public class CameraDetailPageViewModel : BindableObject
    {
        private Thickness _topMargin;
        private Thickness _leftMargin;
        private double _heightPanel;
        private double _widthBang;

        public Thickness TopMargin
        {
            get => _topMargin;
            set { _topMargin = value; OnPropertyChanged(); }
        }

        public Thickness LeftMargin
        {
            get => _leftMargin;
            set { _leftMargin = value; OnPropertyChanged(); }
        }

        public double HeightPanel
        {
            get => _heightPanel;
            set { _heightPanel = value; OnPropertyChanged(); }
        }

        public double WidthBang
        {
            get => _widthBang;
            set { _widthBang = value; OnPropertyChanged(); }
        }
    }
}
