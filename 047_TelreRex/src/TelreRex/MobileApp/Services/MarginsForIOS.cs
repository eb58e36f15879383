using Xamarin.Forms;

namespace TelreRex.MobileApp.Services
{
    /// <summary>
    /// Margins that keep the camera pages and their controls clear of an iPhone's notch (its
    /// "bang"). Only the Android head is part of this code, and there no notch margin applies, so
    /// every margin is zero.
    /// </summary>
    public static class MarginsForIOS
    {
        public static Thickness GetTopMargin() => new Thickness(0);

        public static Thickness GetLeftMarginPtz() => new Thickness(0);

        /// <summary>
        /// -1 is Xamarin.Forms' unset size request: the panel keeps its own height.
        /// </summary>
        public static double GetHeightPanel() => -1;

        public static double GetWidthBang() => 0;

        public static Thickness GetLeftMargin() => new Thickness(0);

        public static Thickness GetRightMargin() => new Thickness(0);
    }
}
