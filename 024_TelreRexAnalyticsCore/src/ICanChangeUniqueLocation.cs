using System;

namespace TelreRex.Analytics.Core
{
    /// <summary>
    /// Позволяет получить информацию когда камера меняет свое положение.
    /// </summary>
    public interface ICanChangeUniqueLocation
    {
        /// <summary>
        /// Если положение камеры изменилось, то вызывается это событие.
        /// </summary>
        event EventHandler UniqueLocationChanged;
    }
}
