/*
 * Exposes a gesture condition's channel groups, person groups and gesture display name for a list
 * row, on top of the identity properties from ConditionBaseViewModel.
 */
using Catel.MVVM;
using TelreRex.Client.SDK;
using System.Collections.Generic;
using TelreRex.Client.Models.Analytics;
using TelreRex.Client.SDK.Events;

namespace TelreRex.Client.ViewModels
{
    public class CompoundEventsConditionViewModel : ConditionBaseViewModel
    {
		#region Constructors
        public CompoundEventsConditionViewModel(ConditionBase model) : base(model)
        {
            // A model that is not a GestureCondition leaves all three properties null, so bindings
            // must tolerate null.
            if (model is GestureCondition condition)
            {
                ChannelGroupNames = condition.ChannelGroups;
                PersonGroupNames = condition.PersonGroups;
                // Shows the default display name for the gesture value rather than the raw value.
                Gesture = PersonGestureDefaultNames.GetName(condition.Gesture);
            }
        }

        #endregion

        #region Properties

        public IReadOnlyList<ChannelsGroup> ChannelGroupNames { get; }

        public IReadOnlyList<GroupList> PersonGroupNames { get; }

        /// <summary>
        /// Жест
        /// </summary>
        public string Gesture { get; }

        #endregion
    }
}
