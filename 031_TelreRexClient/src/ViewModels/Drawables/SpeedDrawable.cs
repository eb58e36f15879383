using System.Globalization;
using System.Windows;
using TelreRex.Client.SDK;

namespace TelreRex.Client.ViewModels
{
    /// <summary>
    /// A moving object with its measured speed in the user's units.
    /// </summary>
    public class SpeedDrawable : RegionDrawable
    {
        public SpeedDrawable(string id, string description, Speed speed, Rect region, MeasurementUnitsSettings unitsSettings) : base(id, region)
        {
            Description = description;
            Speed = speed;
            UnitsSettings = unitsSettings;
        }

        public string Description { get; }

        public Speed Speed { get; }

        public MeasurementUnitsSettings UnitsSettings { get; }

        protected override string Label => UnitsSettings?.Speed == null
            ? Description
            : $"{Description}: {UnitsSettings.Speed.Format(Speed, CultureInfo.CurrentUICulture)}";
    }
}
