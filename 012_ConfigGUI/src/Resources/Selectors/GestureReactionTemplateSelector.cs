namespace ConfigGUI.Resources.Selectors
{
    using System.Windows;
    using System.Windows.Controls;

    using TelreRex.Analytics.SDK;

    /// <summary>
    /// DataTemplateSelector for gesture reaction types based on ReactionKind.
    /// </summary>
	public class GestureReactionTemplateSelector : DataTemplateSelector
	{
        /// <summary>
        /// Template for note gesture type.
        /// </summary>
        public DataTemplate GestureEventNoteTemplate { get; set; }

        /// <summary>
        /// Template for alarm gesture type.
        /// </summary>
        public DataTemplate GestureEventAlarmTemplate { get; set; }

        /// <summary>
        /// Template for help gesture type.
        /// </summary>
        public DataTemplate GestureEventHelpTemplate { get; set; }

        /// <summary>
        /// Template for medical gesture type.
        /// </summary>
        public DataTemplate GestureEventMedicalTemplate { get; set; }

        /// <summary>
        /// Template for SOS gesture type.
        /// </summary>
        public DataTemplate GestureEventSOSTemplate { get; set; }

        /// <summary>
        /// Template for danger gesture type.
        /// </summary>
        public DataTemplate GestureEventDangerTemplate { get; set; }

        /// <summary>
        /// Template for trouble gesture type.
        /// </summary>
        public DataTemplate GestureEventTroubleTemplate { get; set; }

        /// <summary>
        /// Template for fire gesture type.
        /// </summary>
        public DataTemplate GestureEventFireTemplate { get; set; }

		/// <summary>
		/// Shared by every instance because it is static and never modified; the same blank
		/// template serves both non-ReactionKind items and unknown kinds.
		/// </summary>
		private static readonly DataTemplate EmptyTemplate = new ();

        /// <summary>
		/// Selects the appropriate DataTemplate based on the provided item arguments and container.
		/// </summary>
		/// <param name="item">@en Item whose template is requested. @ru Элемент, для которого требуется шаблон.</param>
		/// <param name="container">@en Data container. @ru Контейнер данных.</param>
		/// <returns>@en Data template for ReactionKind. @ru Шаблон данных для ReactionKind.</returns>
		public override DataTemplate SelectTemplate(object item, DependencyObject container) =>
			item is not ReactionKind kind
				? EmptyTemplate
				:
				kind switch
				{
					ReactionKind.Note => GestureEventNoteTemplate,
					ReactionKind.Alarm => GestureEventAlarmTemplate,
					ReactionKind.Help => GestureEventHelpTemplate,
					ReactionKind.Medical => GestureEventMedicalTemplate,
					ReactionKind.SOS => GestureEventSOSTemplate,
					ReactionKind.Danger => GestureEventDangerTemplate,
					ReactionKind.Trouble => GestureEventTroubleTemplate,
					ReactionKind.Fire => GestureEventFireTemplate,
					_ => EmptyTemplate,
				};
	}
}
