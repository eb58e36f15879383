using System.Linq;
using TelreRex.Analytics.Core.Configuration;
using SdkParkingSettings = TelreRex.Analytics.SDK.ParkingSettings;
using SdkParkingEntrance = TelreRex.Analytics.SDK.ParkingEntrance;

namespace TelreRex.Analytics.Core;

/// <summary>
/// Channels whose parking still sits in their plate recognition detector (where older
/// configurations kept it, in the SDK's form) get it in their post-processing settings.
/// </summary>
public static class MigrateFromObsoletePropertiesHelper
{
    public static Channel MigrateFromParkingAndRepeatedPassages(Channel channel)
    {
        if (channel.PostProcessing?.Parking != null)
            return channel;
        var parking = channel.Analytics?.Detectors?.OfType<LicensePlateRecognitionDetectorSettings>()
            .Select(detector => detector.Parking).FirstOrDefault(p => p != null);
        if (parking == null)
            return channel;
        return channel with
        {
            PostProcessing = new PostProcessingSettings(ToParkingSettings(parking), channel.PostProcessing?.RepeatedPassage)
        };
    }

    /// <summary>
    /// The same parking in this server's form; the directions keep their numbers.
    /// </summary>
    public static ParkingSettings ToParkingSettings(SdkParkingSettings parking) => parking == null
        ? null
        : new ParkingSettings
        {
            IsEnabled = parking.IsEnabled,
            ParkingID = parking.ParkingID,
            Enter = ToEntrance(parking.Enter),
            Exit = ToEntrance(parking.Exit),
        };

    private static ParkingEntrance ToEntrance(SdkParkingEntrance entrance) =>
        entrance == null ? null : new ParkingEntrance { Direction = (MovingDirection?)entrance.Direction };
}
