using Catel.MVVM;
using TelreRex.Client.SDK;
using TelreRex.Client.SDK.Events;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// Row view model for an object-counting condition; fields stay at their defaults when the
    /// model is another condition type.
    /// </summary>
    public class ClassCountingConditionViewModel : ConditionBaseViewModel
    {
        #region Constructors
        public ClassCountingConditionViewModel(ConditionBase model) : base(model)
        {
            // The type check lets the factory pass any ConditionBase without the constructor
            // throwing.
            if (model is ClassCountingCondition condition)
            {
                ClassCountingCondition = condition;
                // A condition with no channel group shows a fixed placeholder label instead of
                // null.
                ChannelGroupName = condition.ChannelGroupName ?? "НЕТ ГРУППЫ";
                ObjectClass = condition.ObjectClass;
                DetailedDescription = condition.DetailedDescription;
                ConditionType = condition.ConditionType;
                Value = condition.Value;
            }
        }
 
        #endregion

        #region Properties
        
        /// <summary>
        /// The model when it is a counting condition, else null.
        /// </summary>
        public ClassCountingCondition ClassCountingCondition { get; }

        public string ChannelGroupName { get; }

        /// <summary>
        /// Класс объекта
        /// </summary>
        public ObjectClassType ObjectClass { get; }

        /// <summary>
        /// Формат подробного описания
        /// </summary>
        public string DetailedDescription { get; }

        /// <summary>
        /// Индентификатор определенного подтипа условия, по которому оно срабатывает
        /// </summary>
        public int ConditionType { get; }

        /// <summary>
        /// Количество объектов, которое должно быть в кадре, чтобы событие сработало
        /// </summary>
        public int Value { get; }

        /// <summary>
        /// Chosen for the alarm search (FindClassCountingAlarmEventsViewModel).
        /// </summary>
        public bool Selected { get; set; }

        #endregion
    }
}
