/*
 * Checkable wrappers for car groups, car colors, server channels and alarm conditions. They share
 * one IsChecked flag set through SetProperty.
 */
using System.Diagnostics.CodeAnalysis;
using TelreRex.Client.SDK;
using TelreRex.Client.ViewModels;

namespace TelreRex.EventFeed.ViewModels
{
    public class SelectableObject : NotifyObject
    {
        private bool _isChecked;
        
        public bool IsChecked
        {
            get => _isChecked;
            set => SetProperty(ref _isChecked, value);
        }
    }
    
    public class SelectableCarGroup : SelectableObject
    {
        public CarGroupBase Group { get; set; }
    }

    public class SelectableCarColor : SelectableObject
    {
        public CarColorBase Color { get; set; }
    }

    public class SelectableChannel : SelectableObject
    {
        public IServerChannel Channel { get; set; }
    }

    public class SelectableAlarmCondition : SelectableObject
    {
        public AlarmConditionDescription Condition { get; }

        /// <summary>
        /// Condition is required and fixed at construction, unlike the settable members of the
        /// other wrappers, which may be left null.
        /// </summary>
        public SelectableAlarmCondition([NotNull] AlarmConditionDescription condition)
        {
            Condition = condition ?? throw new System.ArgumentNullException(nameof(condition));
        }
    }
}
