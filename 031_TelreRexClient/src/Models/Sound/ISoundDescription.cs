/*
 * Describes a sound alert: its name, sound file, category and the event types it is bound to.
 */
using System;
using System.Collections.Generic;

namespace TelreRex.Client.Models.Sound
{
    public interface ISoundDescription
    {
        /// <summary>
        /// Имя звукового оповещения
        /// </summary>
        string SoundName { get; }

        SoundFile Sound { get; }
        
        SoundCategory Category { get; }

        IReadOnlyList<Type> EventTypes { get; }
    }
}
