using System;
using System.Collections.Generic;
using System.Windows;

namespace TelreRex.Client
{
    /// <summary>
    /// The monitors of the computer and which of them show a surveillance window.
    /// </summary>
    public interface IDisplayService
    {
        /// <summary>
        /// Raised before the monitors change (one added, removed or moved).
        /// </summary>
        event EventHandler DisplaySettingsChanging;

        IReadOnlyList<ScreenRectangle> Screens { get; }

        ScreenRectangle GetDisplay(string displayId);

        ScreenRectangle GetPrimaryDisplay();

        /// <summary>
        /// Marks whether a window is open on the monitor.
        /// </summary>
        void DisplaySetCheck(string displayId, bool isChecked);

        /// <summary>
        /// The area lies on one of the monitors (a window placed there can be seen).
        /// </summary>
        bool IsOnScreen(Rect rect);
    }
}
