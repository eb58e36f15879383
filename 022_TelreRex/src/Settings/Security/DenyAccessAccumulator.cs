using JetBrains.Annotations;

using TelreRex.Enterprise.Domain.Shared.Security;

namespace TelreRex.Settings.Security
{
    /// <summary>
    ///   Накопитель различий в состояниях обращения пользователя к серверу.
    /// </summary>
    internal class DenyAccessAccumulator : TelreRexUser.IDenyAccess
    {
        #region Конструкторы

        /// <summary>
        /// Only the misc masks are tracked; camera and sound masks are read directly from the user.
        /// </summary>
        public DenyAccessAccumulator(TelreRexUser.DenyAccess original)
        {
            Misc = new DenyValuesAccumulator(original.Misc);
        }

        #endregion

        /// <summary>
        ///   Аккумулятор для настроек сервера.
        /// </summary>
        public DenyValuesAccumulator Misc { get; }

        /// <summary>
        /// Explicit implementation so that the interface sees the mutable accumulator in place of a
        /// fresh copy.
        /// </summary>
        ITelreRexDeny TelreRexUser.IDenyAccess.Misc => Misc;
    }
}
