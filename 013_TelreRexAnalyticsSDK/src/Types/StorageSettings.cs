/*
 * Storage connection and retention settings. StorageSettings pairs the connection with
 * per-event-type store flags. No constructor here assigns the nested objects, so Connection, Store
 * and every EventConfig inside StorageStoreSettings start null, and Depth starts at zero. Only
 * EventConfig and FaceTracingConfig have property defaults. StorageConnectionCheckSettings bundles
 * a connection with a timeout and is immutable after construction.
 */
using System;

namespace TelreRex.Analytics.SDK.Types
{
    /// <summary>
    /// Read-only properties set once in the constructor; a null connection is accepted as given.
    /// </summary>
    public class StorageConnectionCheckSettings
    {
        public StorageConnectionSettings StorageConnectionSettings { get; }
        public TimeSpan TimeOut { get; }

        public StorageConnectionCheckSettings(StorageConnectionSettings storageConnectionSettings,
            TimeSpan timeOut)
        {
            StorageConnectionSettings = storageConnectionSettings;
            TimeOut = timeOut;
        }
    }

    /// <summary>
    /// Host, port and credentials as plain properties; the port is not range-checked.
    /// </summary>
    public class StorageConnectionSettings
    {
        public string Host { get; set; }

        public int Port { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }
    }

    /// <summary>
    /// Both flags default to true, so a new config stores events and scenes.
    /// </summary>
    public class EventConfig
    {
        /// Записывать события этого типа (если false, остальные параметры ни на что не влияют)
        public bool Store { get; set; } = true;

        /// Записывать кадр камеры
        public bool StoreScene { get; set; } = true;
    }

    /// <summary>
    /// Inherits both store flags and adds a per-frame face limit.
    /// </summary>
    public class FaceTracingConfig : EventConfig
    {
        /// Максимальное количество лиц на одном анализируемом кадре
        /// (0 - ограничения нет, но детекторы лиц узконаправленные и большее количество лиц в кадре не обработают)
        public int MaxFacesInTrace { get; set; } = 10;
    }

    /// <summary>
    /// One config per event type, with faces using the subtype that adds the face limit.
    /// </summary>
    public class StorageStoreSettings
    {
        /// Глубина архива
        public TimeSpan Depth { get; set; }

        public FaceTracingConfig FaceTracing { get; set; }
        public EventConfig IntrusionEntered { get; set; }
        public EventConfig IntrusionExited { get; set; }
        public EventConfig LineCrossedIn { get; set; }
        public EventConfig LineCrossedOut { get; set; }
        public EventConfig ObjectLeft { get; set; }
        public EventConfig ObjectRemoved { get; set; }
        public EventConfig Sabotage { get; set; }
        public EventConfig CounterIn { get; set; }
        public EventConfig CounterOut { get; set; }

        public EventConfig MotionDetected { get; set; }

        public EventConfig Heatmap { get; set; }
        
        public EventConfig FireDetected { get; set; }
        public EventConfig SmokeDetected { get; set; }
    }

    /// <summary>
    /// Both parts are null until they are assigned.
    /// </summary>
    public class StorageSettings
    {
        public StorageConnectionSettings Connection { get; set; }

        public StorageStoreSettings Store { get; set; }
    }
}
