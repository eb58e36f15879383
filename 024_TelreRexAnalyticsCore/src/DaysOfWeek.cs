/*
 * Flag set of weekdays, from Sunday at 1 up to Saturday at 64, serializable by name through
 * DataContract. All is 255, so the seven days combined (127) are not equal to All.
 */
using System.Runtime.Serialization;

namespace TelreRex.Analytics.Core
{
    [DataContract]
    [Flags]
    public enum DaysOfWeek
    {
        [EnumMember]
        None = 0,
        [EnumMember]
        Sunday = 1,
        [EnumMember]
        Monday = 1 << 1,
        [EnumMember]
        Tuesday = 1 << 2,
        [EnumMember]
        Wednesday = 1 << 3,
        [EnumMember]
        Thursday = 1 << 4,
        [EnumMember]
        Friday = 1 << 5,
        [EnumMember]
        Saturday = 1 << 6,
        [EnumMember]
        All = 255
    }
}
