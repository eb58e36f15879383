using System.Windows;

namespace TelreRex.UICommon
{
    /// <summary>
    /// Data templates made in code: a view model of type TViewModel is shown by a new TView.
    /// </summary>
    public static class DataTemplateFactory
    {
        public static DataTemplate CreateTemplate<TViewModel, TView>() where TView : FrameworkElement
        {
            return new DataTemplate(typeof(TViewModel))
            {
                VisualTree = new FrameworkElementFactory(typeof(TView)),
            };
        }

        /// <summary>
        /// Puts the template into the application's resources, so that every content showing a
        /// TViewModel finds it.
        /// </summary>
        public static void RegisterDataTemplate<TViewModel, TView>() where TView : FrameworkElement
        {
            var template = CreateTemplate<TViewModel, TView>();

            Application.Current.Resources[template.DataTemplateKey] = template;
        }
    }
}
