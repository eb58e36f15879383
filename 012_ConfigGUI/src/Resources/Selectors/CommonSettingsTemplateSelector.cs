namespace ConfigGUI.Resources.Selectors
{
    using System.Windows;
    using System.Windows.Controls;

    using ViewModel.EditChannelModules.Module;

    /// <summary>
    /// DataTemplateSelector for common analytics settings based on the view model type.
    /// </summary>
	public class CommonSettingsTemplateSelector : DataTemplateSelector
	{
        /// <summary>
        /// Template for general settings view.
        /// </summary>
        public DataTemplate CommonViewTemplate { get; set; }

        /// <summary>
        /// Template for zones editing view.
        /// </summary>
        public DataTemplate ZonesEditingTemplate { get; set; }

        /// <summary>
        /// Template for perspective editing view.
        /// </summary>
        public DataTemplate PerspectiveEditingTemplate { get; set; }

        /// <summary>
        /// Selects the appropriate DataTemplate based on the provided arguments and container.
        /// </summary>
		/// <param name="args">@en Source item. @ru Исходный элемент.</param>
		/// <param name="container">@en Data container. @ru Контейнер данных.</param>
		/// <returns>@en Data template for the element. @ru Шаблон данных для элемента.</returns>
		public override DataTemplate SelectTemplate(object args, DependencyObject container) =>
			args switch
			{
				AnalyzeAreaEditorViewModel => ZonesEditingTemplate,
				AnalyticsModuleCommonSettingsPerspectiveEditingViewModel => PerspectiveEditingTemplate,
				_ => CommonViewTemplate,
			};
	}
}
