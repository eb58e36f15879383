namespace ConfigGUI.Resources.Dialog
{
    using TelreRex.Analytics.SDK;

    using ViewModel.Base;

    /// <summary>
    /// alarm condition group
    /// @ru Группа условий тревоги
    /// </summary>
	public class AlarmConditionGroup : ViewModelBase
	{
        /// <summary>
        /// is checked flag
        /// @ru Флаг состояния влючения
        /// </summary>
		private bool _isChecked;

        /// <summary>
        /// is checked flag
        /// @ru Флаг состояния влючения
        /// </summary>
		public bool IsChecked
		{
			// Checked state shared by the codes and car groups below, so a list can bind one
			// checkbox column regardless of group kind.
			get => _isChecked;
			// The base helper updates the field and raises change notification, so bound
			// checkboxes follow programmatic changes.
			set => RaisePropertyChanged(ref _isChecked, value);
		}

        /// <summary>
        /// create new instance of AlarmConditionGroup
        /// @ru Создаёт новый экземпляр группы AlarmConditionGroup
        /// </summary>
		/// <param name="isChecked">checked state, @ru состояние включённости</param>
		public AlarmConditionGroup(bool isChecked)
		{
			// Assigning through the property rather than the field runs the notification path
			// during construction; no handler is attached yet, so nothing observable fires.
			IsChecked = isChecked;
		}
	}

    /// <summary>
    /// alarm condition group for codes
    /// @ru Группа условий тревоги для кодов
    /// </summary>
	public class AlarmConditionCodesGroup : AlarmConditionGroup
	{
        /// <summary>
        /// codes group data
        /// @ru Информация кодов
        /// </summary>
		public CodesGroup CodesGroup { get; }

        /// <summary>
        /// create new instance of AlarmConditionCodesGroup
        /// @ru Создаёт новый экземлпяр класса AlarmConditionCodesGroup
        /// </summary>
		/// <param name="codesGroup">codes source, @ru коды из исходных данных</param>
		/// <param name="isChecked">is enabled, @ru включен ли</param>
		public AlarmConditionCodesGroup(CodesGroup codesGroup, bool isChecked) : base(isChecked)
		{
			// The wrapped group is fixed for the lifetime of this object; only the checked state
			// can change after construction.
			CodesGroup = codesGroup;
		}
	}

    /// <summary>
    /// alarm condition group for car
    /// @ru Группа условий тревоги для автомобиля
    /// </summary>
	public class AlarmConditionCarGroup : AlarmConditionGroup
	{
        /// <summary>
        /// car group data
        /// @ru Информация автомобкей
        /// </summary>
		public CarGroup CarGroup { get; }

        /// <summary>
        /// create new instance of AlarmConditionCarGroup
        /// @ru Создаёт новый экземлпяр класса AlarmConditionCarGroup
        /// </summary>
		/// <param name="carGroup">car source, @ru автомобиль из исходных данных</param>
		/// <param name="isChecked">is enabled, @ru включен ли</param>
		public AlarmConditionCarGroup(CarGroup carGroup, bool isChecked) : base(isChecked)
		{
			// As with codes, the car group reference is read-only and only the selection flag is
			// mutable.
			CarGroup = carGroup;
		}
	}
}
