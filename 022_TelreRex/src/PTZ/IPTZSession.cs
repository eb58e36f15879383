/*
 * Disposable PTZ control session for a user. It offers asynchronous moves in eight directions,
 * zoom, focus, autopan and preset positions, plus flags telling which of these the device
 * supports. Apply takes user preferences.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelreRex.ptz
{
    public interface IPTZSession : IDisposable
    {
        Task PanTiltAsync(float x, float y);
        Task Stop();
        Task Left();
        Task Right();
        Task Up();
        Task Down();
        Task UpLeft();
        Task UpRight();
        Task DownLeft();
        Task DownRight();
        Task ZoomIn();
        Task ZoomOut();
        Task FocusIn();
        Task FocusOut();
        Task GoToPosition(int position);
        Task SaveCurrentPosition(int position);
        Task StartReloadPrepositionsFromCamera();
        Task RemoveCurrentPosition(int position);
        /// <summary>
        /// Each flag matches calls: zoom with ZoomIn and ZoomOut, focus with FocusIn and FocusOut,
        /// autopan with AutoPan, and names with GetPrepositionsNames.
        /// </summary>
        bool IsRemoveCurrentPositionSupported {get;}
        bool IsZoomSupported { get; }
        bool IsHorizontalPanSupported { get; }
        bool IsVerticalPanSupported { get; }
        bool IsFocusSupported { get; }
        bool IsAutoPanSupported { get; }
        Task AutoPan(bool on);
        bool IsPrepositionNamesSupported { get; }
        Task<IReadOnlyList<PositionPreset>> GetPrepositionsNames();
        void Apply(PTZUserPreferences preferences);
    }
}
