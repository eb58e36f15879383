/*
 * Holds mutable copies of the four deny values (Play, PTZ, Read, Write) taken from a TelreRexDeny,
 * so callers can change them one at a time and read the current state back through ITelreRexDeny.
 */
using JetBrains.Annotations;

using TelreRex.Utils;

namespace TelreRex.Settings.Security
{
    /// <summary>
    ///   Аккумуляторы для состояний обращения к одному из множеств.
    /// </summary>
    internal class DenyValuesAccumulator : ITelreRexDeny
    {
        #region Конструкторы

        public DenyValuesAccumulator(TelreRexDeny original)
        {
            Play = original.Play;
            PTZ = original.PTZ;
            Read = original.Read;
            Write = original.Write;
        }

        #endregion

        #region Реализация ITelreRexDeny

        public int Play { get; set; }
        public int PTZ { get; set; }
        public int Read { get; set; }
        public int Write { get; set; }

        #endregion
    }
}
