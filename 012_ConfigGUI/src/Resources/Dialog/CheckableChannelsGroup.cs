namespace ConfigGUI.Resources.Dialog
{
    using TelreRex.Analytics.SDK;

    using ViewModel.Base;

    /// <summary>
    /// checkable channels group
    /// @ru Группа проверенных каналов
    /// </summary>
	public class CheckableChannelsGroup : ViewModelBase
	{
        /// <summary>
        /// checked groups flag
        /// @ru Флаг проверки группы каналов
        /// </summary>
		private bool _isChecked;

        /// <summary>
        /// checked groups flag
        /// @ru Флаг проверки группы каналов
        /// </summary>
		public bool IsChecked
		{
			// Selection flag for one channels group in a checkable list; it is independent of the
			// wrapped group data.
			get => _isChecked;
			set => RaisePropertyChanged(ref _isChecked, value);
		}

        /// <summary>
        /// channels group info
        /// @ru Информация группы каналов
        /// </summary>
		public ChannelsGroup ChannelsGroup { get; }

        /// <summary>
        /// create new instance of CheckableChannelsGroup
        /// @ru Создаёт новый экземпляр класса CheckableChannelsGroup
        /// </summary>
		/// <param name="channelsGroup">channels group, @ru группа каналов</param>
		/// <param name="isChecked">checked state, @ru состояние включенности</param>
		public CheckableChannelsGroup(ChannelsGroup channelsGroup, bool isChecked)
		{
			// The group is stored as given without a null check, so bindings to its members see
			// null if null was passed.
			ChannelsGroup = channelsGroup;
			// Set through the property, so the initial value goes through the same notification
			// path as later changes.
			IsChecked = isChecked;
		}
	}
}
