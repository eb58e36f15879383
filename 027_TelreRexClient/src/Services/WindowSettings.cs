/*
 * Stores window placement so it can be saved with the configuration and restored. WindowSettings
 * holds one window's position, size, state and open and fullscreen flags, and supports cloning and
 * value equality. WindowSettingsSection keeps two dictionaries keyed by window id. AllSettings is
 * the serialized snapshot; CurrentSettings is a working copy that is not serialized. BuildCurrent
 * must run before any lookup, because CurrentSettings is null until then. Later, ApplyCurrent
 * copies edits back, and HaveChanges compares the two copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;

namespace TelreRex.Client.Services
{
    [DataContract]
    public class WindowSettings : ICloneable, IEquatable<WindowSettings>
    {
        [DataMember]
        public double Top { get; set; }

        [DataMember]
        public double Left { get; set; }

        [DataMember]
        public double Width { get; set; }

        [DataMember]
        public double Height { get; set; }

        [DataMember]
        public WindowState State { get; set; }

        [DataMember]
        public bool IsOpen { get; set; }

        [DataMember]
        public bool IsFullscreen { get; set; }

        /// <summary>
        /// Excluded from serialization because it only reads and writes the four stored numbers.
        /// </summary>
        [IgnoreDataMember]
        public Rect Rect
        {
            get => new Rect(Left, Top, Width, Height);
            set
            {
                Top = value.Top;
                Left = value.Left;
                Width = value.Width;
                Height = value.Height;
            }
        }

        /// <summary>
        /// Every member is a value type, so the copy is fully independent of the source.
        /// </summary>
        public object Clone()
        {
            return new WindowSettings
            {
                Top = this.Top,
                Left = this.Left,
                Width = this.Width,
                Height = this.Height,
                State = this.State,
                IsOpen = this.IsOpen,
                IsFullscreen = this.IsFullscreen,
            };
        }

        public bool Equals(WindowSettings other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // double.Epsilon is the smallest positive double, so two coordinates match only when
            // their difference is exactly zero. A NaN never matches, not even another NaN.
            return Math.Abs(this.Top - other.Top) < double.Epsilon &&
                   Math.Abs(this.Left - other.Left) < double.Epsilon &&
                   Math.Abs(this.Width - other.Width) < double.Epsilon &&
                   Math.Abs(this.Height - other.Height) < double.Epsilon &&
                   this.State == other.State &&
                   this.IsOpen == other.IsOpen &&
                   this.IsFullscreen == other.IsFullscreen;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            return obj.GetType() == GetType() &&
                   Equals((WindowSettings)obj);
        }

        public override int GetHashCode()
        {
            // Hashes the same members that Equals compares, so settings that are equal hash alike.
            return HashCode.Combine(Top, Left, Width, Height, (int)State, IsOpen, IsFullscreen);
        }
    }

    /// <summary>
    /// Секция для сохранения настроек окон в конфиг
    /// </summary>
    [DataContract(Namespace = "")]
    public class WindowSettingsSection
    {
        /// <summary>
        /// The persisted copy. It is private, so it is reached only through BuildCurrent,
        /// ApplyCurrent and HaveChanges.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        private Dictionary<string, WindowSettings> AllSettings { get; set; }

        [DataMember]
        public bool OpenWithNoWindows { get; set; }

        /// <summary>
        /// The working copy that callers read and edit. It is replaced wholesale by BuildCurrent.
        /// </summary>
        [IgnoreDataMember]
        public Dictionary<string, WindowSettings> CurrentSettings { get; private set; }

        public WindowSettingsSection()
        {
            AllSettings = new Dictionary<string, WindowSettings>();
            OpenWithNoWindows = false;
        }

        /// <summary>
        /// An unknown id gets an all-default entry, which is added to CurrentSettings.
        /// </summary>
        public WindowSettings FindOrCreateSettingsFor(string id)
        {
            if (!CurrentSettings.TryGetValue(id, out var settings))
            {
                CurrentSettings[id] = settings = new WindowSettings();
            }

            return settings;
        }

        /// <summary>
        /// For an unknown id, the new entry is 1280x720 at the screen's top-left corner, marked
        /// open and maximized. For example, a screen at (1920,0) gives Left 1920, Top 0.
        /// </summary>
        public WindowSettings FindOrCreateSettingsFor(string id, ScreenRectangle screenRectangle)
        {
            if (!CurrentSettings.TryGetValue(id, out var settings))
            {
                CurrentSettings[id] = settings = new WindowSettings()
                {
                    Height = 720,
                    Width = 1280,
                    Left = screenRectangle.Left,
                    Top = screenRectangle.Top,
                    IsFullscreen = false,
                    IsOpen = true,
                    State = WindowState.Maximized,
                };
            }

            return settings;
        }

        /// <summary>
        /// Stores deep copies, so later edits to CurrentSettings do not change the saved snapshot
        /// until the next ApplyCurrent.
        /// </summary>
        public void ApplyCurrent()
        {
            AllSettings = CurrentSettings.ToDictionary(x => x.Key, x => (WindowSettings)x.Value.Clone());
        }

        /// <summary>
        /// Deep copies mean edits to the working copy can be discarded by calling this again.
        /// </summary>
        public void BuildCurrent()
        {
            CurrentSettings = AllSettings.ToDictionary(x => x.Key, x => (WindowSettings)x.Value.Clone());
        }

        /// <summary>
        /// Reports a difference in count, a key missing from the snapshot, or any entry that is not
        /// equal.
        /// </summary>
        public bool HaveChanges()
        {
            // When the counts are equal, checking that every current key exists in the snapshot is
            // enough to show both hold the same keys.
            if (CurrentSettings.Count != AllSettings.Count)
            {
                return true;
            }

            foreach (var key in CurrentSettings.Keys)
            {
                var currentValue = CurrentSettings[key];
                if (!AllSettings.TryGetValue(key, out var oldValue) || !currentValue.Equals(oldValue))
                {
                    return true;
                }
            }


            return false;
        }
    }
}
