/*
 * Holds an intrusion area index and a display text made of a fixed prefix followed by that index,
 * both set once at construction.
 */
using ConfigGUI.ViewModel.EditChannelModules;
using System;

namespace ConfigGUI.Model
{
    public class IntrusionSettings : NotifyObject, IAnalyticsEventTriggerSettings
    {
        public string Description { get; }

        public int Index { get; }

        public IntrusionSettings(int index)
        {
            Index = index;
           Description = $"Область {index}";
        }
    }
}
