namespace ConfigGUI.Resources.Selectors
{
    using System.Windows;
    using System.Windows.Controls;

    using Model;

    /// <summary>
    /// DataTemplateSelector for MigrationDataReport.
    /// </summary>
	public class MigrationDataReportSelector : DataTemplateSelector
	{
        /// <summary>
        /// Template for migration data report.
        /// </summary>
        public DataTemplate MigrationDataReportTemplate { get; set; }

        /// <summary>
        /// Template used when item is not a MigrationDataReport.
        /// </summary>
        public DataTemplate EmptyTemplate { get; set; }

        /// <summary>
        /// Selects the appropriate DataTemplate based on the provided item and container.
        /// </summary>
		/// <param name="item">@en Item whose template is requested. @ru Элемент, для которого требуется шаблон.</param>
		/// <param name="container">@en Data container. @ru Контейнер данных.</param>
		/// <returns>@en MigrationDataReport template or empty template. @ru Шаблон отчета миграции данных или пустой шаблон.</returns>
		public override DataTemplate SelectTemplate(object item, DependencyObject container)
		{
			// Unlike the other selectors, the fallback here is a settable property, so if XAML
			// never assigns it the result for null or foreign items is null.
			if (item == null)
				return EmptyTemplate;

			// The pattern variable is unused; only the type test matters, and it already rejects
			// null, so the check above is redundant but harmless.
			return item is not MigrationDataReport report
				? EmptyTemplate
				:
				MigrationDataReportTemplate;
		}
	}
}
