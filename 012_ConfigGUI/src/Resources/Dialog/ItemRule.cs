namespace ConfigGUI.Resources.Dialog
{
    using TelreRex.Analytics.SDK;

    /// <summary>
    /// item rule with name and relation type
    /// @ru Правило элемента с именем и типом связи
    /// </summary>
	public class ItemRule
	{
        /// <summary>
        /// rule name
        /// @ru Имя правила
        /// </summary>
		public string Name { get; }

        /// <summary>
        /// relation type
        /// @ru Тип связи объектов
        /// </summary>
		public ObjectsToGroupRelationType Type { get; }

        /// <summary>
        /// create new instance of ItemRule
        /// @ru Создаёт новый экземпляр класса ItemRule
        /// </summary>
		/// <param name="name">rule name, @ru имя правила</param>
		/// <param name="type">relation type, @ru тип связи</param>
		public ItemRule(string name, ObjectsToGroupRelationType type)
		{
			// Both values are assigned once here and exposed without setters, so a rule never
			// changes after it is built.
			Name = name;
			Type = type;
		}
	}
}
