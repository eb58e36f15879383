using System;

namespace TelreRex.UICommon
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Calls the action with the value, e.g. <c>x?.Let(CatelViewModelHelper.Destroy)</c>.
        /// </summary>
        public static void Let<T>(this T value, Action<T> action) => action(value);
    }
}
