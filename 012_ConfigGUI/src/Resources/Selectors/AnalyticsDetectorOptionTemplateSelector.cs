namespace ConfigGUI.Resources.Selectors
{
    using System.Windows;
    using System.Windows.Controls;

    using TelreRex.Analytics.SDK;

    /// <summary>
    /// A DataTemplateSelector that selects the appropriate data template
    /// based on the <see cref="AnalyticsDetectorOption"/> value.
    /// </summary>
	public class AnalyticsDetectorOptionTemplateSelector : DataTemplateSelector
	{
        /// <summary>
        /// Template for Neuro Tracking option.
        /// </summary>
		public DataTemplate NeuroTrackingTemplate { get; set; }

        /// <summary>
        /// Template for Neuro Tracking 3D option.
        /// </summary>
		public DataTemplate NeuroTracking3DTemplate { get; set; }

        /// <summary>
        /// Template for Dynamic Mode option.
        /// </summary>
		public DataTemplate DynamicModeTemplate { get; set; }

        /// <summary>
        /// Template for Skeleton tracking option.
        /// </summary>
		public DataTemplate SkeletonTrackingTemplate { get; set; }

		/// <summary>
		/// One shared empty template is returned for anything that is not a known option, so the
		/// content area renders blank rather than showing the item's default string representation.
		/// </summary>
		private static readonly DataTemplate EmptyTemplate = new ();

		/// <summary>
        /// Selects the appropriate DataTemplate based on the provided item and container.
        /// </summary>
		/// <param name="item">@en Item whose template is requested. @ru Элемент для которого требуется шаблон.</param>
		/// <param name="container">@en Data container. @ru Контейнер данных.</param>
		/// <returns>@en Data template for the given item. @ru Шаблон данных для элемента.</returns>
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			// A null item or a value of another type fails this pattern and falls back to the
			// empty template.
			if (item is not AnalyticsDetectorOption option)
				return EmptyTemplate;

			// Each new detector option needs its own arm here; an unlisted value, or a listed one
			// whose template property was never set, yields the empty template or null.
			return option switch
			{
				AnalyticsDetectorOption.NeuroTracking => NeuroTrackingTemplate,
				AnalyticsDetectorOption.NeuroTracking3D => NeuroTracking3DTemplate,
				AnalyticsDetectorOption.DynamicMode => DynamicModeTemplate,
				AnalyticsDetectorOption.SkeletonTracking => SkeletonTrackingTemplate,
				_ => EmptyTemplate,
			};
		}
	}
}
