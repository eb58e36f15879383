/*
 * Converts hot-key strings between their stored and displayed forms. Joystick buttons are stored
 * as a prefix plus a zero-based button number, and keyboard keys as WPF Key names. ToDisplayedName
 * shows buttons one-based and asks Windows, through user32, for the localized name of a keyboard
 * key, falling back to the enum name.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Input;

namespace TelreRex.Client.Helpers
{
    public static class HotKeyCommandsConverter
    {
        private enum MapType : uint
        {
            MAPVK_VK_TO_VSC = 0x0,
            MAPVK_VSC_TO_VK = 0x1,
            MAPVK_VK_TO_CHAR = 0x2,
            MAPVK_VSC_TO_VK_EX = 0x3,
        }

        [DllImport("user32.dll")]
        static extern uint MapVirtualKey(uint uCode, MapType uMapType);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern int GetKeyNameText(int lParam, [Out][MarshalAs(UnmanagedType.LPWStr)]StringBuilder str, int size);

        private const string JoystickKeyPrefix = "j_btn_";

        public static string GetJoystickButtonName(int buttonNumber)
        {
            return $"{JoystickKeyPrefix}{buttonNumber}";
        }

        public static string GetKeyboardKeyName(Key key)
        {
            return key.ToString();
        }

        /// <summary>
        /// The prefix match is case-sensitive; any other non-blank string counts as a keyboard hot
        /// key.
        /// </summary>
        public static bool IsJoystickHotKey(string hotKey)
        {
            if (string.IsNullOrWhiteSpace(hotKey))
            {
                return false;
            }

            return hotKey.StartsWith(JoystickKeyPrefix);
        }

        public static bool IsKeyboardHotKey(string hotKey)
        {
            if (string.IsNullOrWhiteSpace(hotKey))
            {
                return false;
            }

            return !IsJoystickHotKey(hotKey);
        }

        public static string ToDisplayedName(string hotKey)
        {
            if (string.IsNullOrWhiteSpace(hotKey))
            {
                return string.Empty;
            }

            if (IsJoystickHotKey(hotKey))
            {
                // For example, "j_btn_0" becomes "b_1"; a suffix that is not an integer is shown
                // unchanged after "b_".
                string buttonNumber = hotKey.Substring(JoystickKeyPrefix.Length);

                if (int.TryParse(buttonNumber, out var n))
                {
                    n += 1;
                    buttonNumber = n.ToString();
                }

                return "b_" + buttonNumber;
            }

            if (IsKeyboardHotKey(hotKey))
            {
                // Parsing ignores case; strings that name no Key are returned as given.
                if (Enum.TryParse<Key>(hotKey, true, out var key))
                {
                    return GetLocalizedKeyString(key);
                }

            }
            return hotKey;
        }
        
        static string GetLocalizedKeyString(Key key)
        {
            // first - check for browser, media and launch keys
            if (key >= Key.BrowserBack && key <= Key.LaunchApplication2)
            {
                return key.ToString();
            }

            // Converts the WPF Key to its Win32 virtual-key code for the user32 calls.
            int virtualKey = KeyInterop.VirtualKeyFromKey(key);

            return GetLocalizedKeyStringUnsafe(virtualKey)
                   ?? key.ToString(); // fallback to "en-US"
        }

        static string GetLocalizedKeyStringUnsafe(int key)
        {
            // The virtual key is cut to its low 16 bits, mapped to a scan code, and placed in bits
            // 16–23 of the lParam that GetKeyNameText expects.
            long virtualKey = key & 0xFFFF;

            StringBuilder keyName = new StringBuilder(256);

            long scanCode = MapVirtualKey((uint)virtualKey, MapType.MAPVK_VK_TO_VSC);
            scanCode = scanCode << 16;

            // These navigation keys share scan codes with numeric keypad keys, so bit 24, the
            // extended-key flag, selects the non-keypad name.
            if (virtualKey == 45 ||   // VK_INSERT
                virtualKey == 46 ||   // VK_DELETE
                virtualKey == 144 ||  // VK_NUMLOCK
                (virtualKey >= 33 && virtualKey <= 40)) // VK_PRIOR to VK_DOWN
            {
                scanCode |= 0x01000000L;
            }

            // A zero return means no name was found, so null tells the caller to use the Key name.
            if (GetKeyNameText((int)scanCode, keyName, 256) > 0)
            {
                return keyName.ToString();
            }

            return null;
        }
    }
}
