namespace ConfigGUI.Resources.Selectors
{
    using System.Windows;
    using System.Windows.Controls;

    using TelreRex.Analytics.SDK;

    /// <summary>
    /// DataTemplateSelector for person gesture detection based on detector rule.
    /// </summary>
	public class PersonGestureTemplateSelector : DataTemplateSelector
	{
        /// <summary>
        /// Template for hands up detection.
        /// </summary>
        public DataTemplate DetectorHandsUpTemplate { get; set; }

        /// <summary>
        /// Template for left hand up detection.
        /// </summary>
        public DataTemplate DetectorLeftHandUpTemplate { get; set; }

        /// <summary>
        /// Template for right hand up detection.
        /// </summary>
        public DataTemplate DetectorRightHandUpTemplate { get; set; }

        /// <summary>
        /// Template for hands side detection.
        /// </summary>
        public DataTemplate DetectorHandsSideTemplate { get; set; }

        /// <summary>
        /// Template for left hand side detection.
        /// </summary>
        public DataTemplate DetectorLeftHandSideTemplate { get; set; }

        /// <summary>
        /// Template for right hand side detection.
        /// </summary>
        public DataTemplate DetectorRightHandSideTemplate { get; set; }

        /// <summary>
        /// Template for hands bent detection.
        /// </summary>
        public DataTemplate DetectorHandsBentTemplate { get; set; }

        /// <summary>
        /// Template for left hand bent detection.
        /// </summary>
        public DataTemplate DetectorLeftHandBentTemplate { get; set; }

        /// <summary>
        /// Template for right hand bent detection.
        /// </summary>
        public DataTemplate DetectorRightHandBentTemplate { get; set; }

        /// <summary>
        /// Template for left angle detection.
        /// </summary>
        public DataTemplate DetectorLeftAngleTemplate { get; set; }

        /// <summary>
        /// Template for right angle detection.
        /// </summary>
        public DataTemplate DetectorRightAngleTemplate { get; set; }

        /// <summary>
        /// Template for profile hands forward detection.
        /// </summary>
        public DataTemplate DetectorProfileHandsForwardTemplate { get; set; }

        /// <summary>
        /// Template for profile left hand forward detection.
        /// </summary>
        public DataTemplate DetectorProfileLeftHandForwardTemplate { get; set; }

        /// <summary>
        /// Template for profile right hand forward detection.
        /// </summary>
        public DataTemplate DetectorProfileRightHandForwardTemplate { get; set; }

		/// <summary>
		/// Blank template for items that are not PersonGesture values and for gesture values
		/// without a mapped arm below.
		/// </summary>
		private static readonly DataTemplate EmptyTemplate = new ();

        /// <summary>
		/// Selects the appropriate DataTemplate based on the provided item and container.
		/// </summary>
		/// <param name="item">@en Item whose template is requested. @ru Элемент, для которого требуется найти шаблон.</param>
		/// <param name="container">@en Data container. @ru Контейнер данных.</param>
		/// <returns>@en Data template for the specified gesture. @ru Шаблон данных для указанного жеста.</returns>
		public override DataTemplate SelectTemplate(object item, DependencyObject container) =>
			item is not PersonGesture kind
				? EmptyTemplate
				:
				kind switch
				{
					PersonGesture.HandsUp => DetectorHandsUpTemplate,
					PersonGesture.LeftHandUp => DetectorLeftHandUpTemplate,
					PersonGesture.RightHandUp => DetectorRightHandUpTemplate,
					PersonGesture.HandsSide => DetectorHandsSideTemplate,
					PersonGesture.LeftHandSide => DetectorLeftHandSideTemplate,
					PersonGesture.RightHandSide => DetectorRightHandSideTemplate,
					PersonGesture.HandsBent => DetectorHandsBentTemplate,
					PersonGesture.LeftHandBent => DetectorLeftHandBentTemplate,
					PersonGesture.RightHandBent => DetectorRightHandBentTemplate,
					PersonGesture.LeftAngle => DetectorLeftAngleTemplate,
					PersonGesture.RightAngle => DetectorRightAngleTemplate,
					PersonGesture.ProfileHandsForward => DetectorProfileHandsForwardTemplate,
					PersonGesture.ProfileLeftHandForward => DetectorProfileLeftHandForwardTemplate,
					PersonGesture.ProfileRightHandForward => DetectorProfileRightHandForwardTemplate,
					_ => EmptyTemplate,
				};
	}
}
