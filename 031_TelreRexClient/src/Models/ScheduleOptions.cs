/*
 * Keeps the user's schedules as an observable collection, loaded from the ScheduleOptions settings
 * section and written back to it on every BeforeSave of the storage. The section type starts each
 * list with at least one entry: both a new section and a loaded section with a missing or empty
 * list fall back to the single default schedule. An ID that matches no schedule also resolves to
 * the default.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;

using TelreRex.Client.SDK;

namespace TelreRex.Client.Models
{
    [DataContract(Namespace = "")]
    [Enterprise]
    class ScheduleOptionsSection
    {
        [DataMember(Name = "Schedules")]
        public ObservableCollection<Schedule> Schedules { get; set; }

        public ScheduleOptionsSection()
        {
            // A serializer that skips constructors bypasses this default; OnDeserialized below
            // restores it for loaded sections.
            Schedules = new ObservableCollection<Schedule> { Schedule.DefaultSchedule };
        }

        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            if (Schedules == null || Schedules.Count == 0)
            {
                Schedules = new ObservableCollection<Schedule> { Schedule.DefaultSchedule };
            }
        }
    }

    public class ScheduleOptions : IScheduleOptions
    {
        private const string SectionName = "ScheduleOptions";

        public ObservableCollection<Schedule> Schedules { get; }

        private IUserSettingsStorage Storage { get; }

        public ScheduleOptions(IUserSettingsStorage storage)
        {
            Storage = storage ?? throw new System.ArgumentNullException(nameof(storage));

            var section = Deserialize();
            // The save handler wraps this same collection instance, so edits made through
            // Schedules are what gets saved.
            Schedules = section.Schedules;

            Storage.BeforeSave += Settings_BeforeSave;
        }

        public Schedule FindSchedule(string scheduleID)
        {
            // An ID that matches no schedule, null included, yields the default schedule instead
            // of null.
            return Schedules.FirstOrDefault(x => x.ScheduleID == scheduleID)
                   ?? Schedule.DefaultSchedule;
        }

        private void Settings_BeforeSave(object? sender, System.EventArgs e)
        {
            var analyticOptions = new ScheduleOptionsSection()
            {
                Schedules = Schedules,
            };

            Storage.Serialize(analyticOptions, SectionName);
        }

        private ScheduleOptionsSection Deserialize()
        {
            var section = Storage.Deserialize(
                SectionName, () => new ScheduleOptionsSection());

            return section;
        }
    }
}
