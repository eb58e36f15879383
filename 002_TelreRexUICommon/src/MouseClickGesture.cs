/*
 * A mouse gesture for input bindings that matches one button when the press's click count is a
 * multiple of a chosen divisor. Each static property returns a new instance for the left, right or
 * middle button with a divisor of 1, 2 or 3. Button and ClickCount are private, so code outside
 * the class can only get these combinations. A plain new instance matches the left button with
 * divisor 2, since Left is the enum's default value.
 */
using System.Windows.Input;

namespace TelreRex.UICommon
{
    /// <summary>
    /// 单/双/三连击
    /// </summary>
    public class MouseClickGesture : MouseGesture
    {
        public static MouseClickGesture EveryLeftClick => new MouseClickGesture { Button = MouseButton.Left, ClickCount = 1 };
        public static MouseClickGesture EveryRightClick => new MouseClickGesture { Button = MouseButton.Right, ClickCount = 1 };
        public static MouseClickGesture EveryMiddleClick => new MouseClickGesture { Button = MouseButton.Middle, ClickCount = 1 };

        /// <summary>
        /// 左键点击n次，n为2的倍数
        /// </summary>
        public static MouseClickGesture EverySecondLeftClick => new MouseClickGesture { Button = MouseButton.Left, ClickCount = 2 };

        /// <summary>
        /// 右键点击n次，n为2的倍数
        /// </summary>
        public static MouseClickGesture EverySecondRightClick => new MouseClickGesture { Button = MouseButton.Right, ClickCount = 2 };

        public static MouseClickGesture EverySecondMiddleClick => new MouseClickGesture { Button = MouseButton.Middle, ClickCount = 2 };

        /// <summary>
        /// 左键点击n次，n为3的倍数
        /// </summary>
        public static MouseClickGesture EveryThirdLeftClick => new MouseClickGesture { Button = MouseButton.Left, ClickCount = 3 };

        /// <summary>
        /// 右键点击n次，n为3的倍数
        /// </summary>
        public static MouseClickGesture EveryThirdRightClick => new MouseClickGesture { Button = MouseButton.Right, ClickCount = 3 };

        public static MouseClickGesture EveryThirdMiddleClick => new MouseClickGesture { Button = MouseButton.Middle, ClickCount = 3 };

        private MouseButton Button { get; set; }

        private int ClickCount { get; set; } = 2;

        public override bool Matches(object targetElement, InputEventArgs inputEventArgs)
        {
            // Only mouse button events carry a button and a click count, so key, wheel and other
            // input never match.
            if (inputEventArgs is not MouseButtonEventArgs args)
                return false;

            // With divisor 2, a fast triple click raises presses with counts 1, 2 and 3, and only
            // the second matches; a fourth quick click, with count 4, would match again. A count
            // of zero or less never matches.
            return args.ChangedButton == Button && (args.ClickCount > 0 && args.ClickCount % ClickCount == 0);
        }
    }
}
