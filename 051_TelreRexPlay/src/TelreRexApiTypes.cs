using System.Runtime.InteropServices;

#nullable enable

namespace TelreRex.Play
{
    /// <summary>
    /// Режимы события таймера
    /// </summary>
    public enum TimerMode : uint
    {
        /// <summary>
        /// Однократное событие
        /// </summary>
        OneShot = 0x00,

        /// <summary>
        /// Периодическое событие
        /// </summary>
        Periodic = 0x01
    }

    // error codes from mmsystem.h
    public enum MMRESULT : uint
    {
      /// <summary>
      /// Values match the Windows multimedia API result codes and must stay numerically identical
      /// for interop with uint results. For example, MMSYSERR_INVALPARAM is 11.
      /// </summary>
      MMSYSERR_NOERROR      = 0,                    /* no error */
      MMSYSERR_ERROR        = (MMSYSERR_NOERROR + 1),        /* unspecified error */
      MMSYSERR_BADDEVICEID  = (MMSYSERR_NOERROR + 2),        /* device ID out of range */
      MMSYSERR_NOTENABLED   = (MMSYSERR_NOERROR + 3),        /* driver failed enable */
      MMSYSERR_ALLOCATED    = (MMSYSERR_NOERROR + 4),        /* device already allocated */
      MMSYSERR_INVALHANDLE  = (MMSYSERR_NOERROR + 5),        /* device handle is invalid */
      MMSYSERR_NODRIVER     = (MMSYSERR_NOERROR + 6),        /* no device driver present */
      MMSYSERR_NOMEM        = (MMSYSERR_NOERROR + 7),        /* memory allocation error */
      MMSYSERR_NOTSUPPORTED = (MMSYSERR_NOERROR + 8),        /* function isn't supported */
      MMSYSERR_BADERRNUM    = (MMSYSERR_NOERROR + 9),        /* error value out of range */
      MMSYSERR_INVALFLAG    = (MMSYSERR_NOERROR + 10),       /* invalid flag passed */
      MMSYSERR_INVALPARAM   = (MMSYSERR_NOERROR + 11),       /* invalid parameter passed */
      /// <summary>
      /// The value is 12, and its comment runs onto the following lines.
      /// </summary>
      MMSYSERR_HANDLEBUSY   = (MMSYSERR_NOERROR + 12),       /* handle being used */
                                                            /* simultaneously on another */
                                                            /* thread (eg callback) */
      MMSYSERR_INVALIDALIAS = (MMSYSERR_NOERROR + 13),       /* specified alias not found */
      /// <summary>
      /// Codes 14 to 19 are registry errors.
      /// </summary>
      MMSYSERR_BADDB        = (MMSYSERR_NOERROR + 14),       /* bad registry database */
      MMSYSERR_KEYNOTFOUND  = (MMSYSERR_NOERROR + 15),       /* registry key not found */
      MMSYSERR_READERROR    = (MMSYSERR_NOERROR + 16),       /* registry read error */
      MMSYSERR_WRITEERROR   = (MMSYSERR_NOERROR + 17),       /* registry write error */
      MMSYSERR_DELETEERROR  = (MMSYSERR_NOERROR + 18),       /* registry delete error */
      MMSYSERR_VALNOTFOUND  = (MMSYSERR_NOERROR + 19),       /* registry value not found */
      /// <summary>
      /// This is the last general code, so values 21 to 31 are unused here.
      /// </summary>
      MMSYSERR_NODRIVERCB   = (MMSYSERR_NOERROR + 20),       /* driver does not call DriverCallback */

      /// <summary>
      /// Wave errors start at 32, separate from the general codes.
      /// </summary>
      WAVERR_BADFORMAT      = 32,    /* unsupported wave format */
      WAVERR_STILLPLAYING   = 33,    /* still something playing */
      WAVERR_UNPREPARED     = 34     /* header not prepared */
    }

    /// <summary>
    /// Таймерные характеристики
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TimerCaps
    {
        /// <summary>
        /// Hаименьший возможный разрешенный период таймера в миллисекундах
        /// </summary>
        public int PeriodMin;
        
        /// <summary>
        /// Hаибольший период таймера
        /// </summary>
        public int PeriodMax;
    }
}
