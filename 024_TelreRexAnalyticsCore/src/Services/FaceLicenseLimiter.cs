/*
 * Clears the age, gender and emotion estimation flags of face recognizer detectors when the face
 * recognition service reports no available units for that estimator, then rebuilds every channel
 * with the resulting detector list. The service is resolved lazily, only when a face detector is
 * met. Any failure reading its license info leaves that detector as configured. No channel is
 * dropped here, disabled ones included, and no counts are spent.
 */
using TelreRex.Analytics.Core.Configuration;
using System;
using System.Collections.Generic;

namespace TelreRex.Analytics.Core.Services;

/// <summary>
/// Тут мы фильтруем применение лицензии к детекторам по опциям нашего распознавания лиц
/// </summary>
public class FaceLicenseLimiter
{
    public IReadOnlyDictionary<int, Configuration.Channel> RestrictByLicense(
        IReadOnlyDictionary<int, Configuration.Channel> channels,
        Lazy<IFaceRecognitionService> facerecLazyService)
    {
        var allowedChannels = new Dictionary<int, Configuration.Channel>();

        foreach (var (channelId, channel) in channels)
        {
            AnalyticsSettings analytics = channel.Analytics;

            var licensedDetectors = new List<DetectorSettings>(analytics.Detectors.Count);
            foreach (var detector in analytics.Detectors)
            {
                if (detector is FaceRecognizerSettingsBase face)
                {
                    try
                    {
                        // The Lazy value is created on first access. If reading LicenseInfo
                        // throws, the catch falls through and the detector is added unchanged
                        // below.
                        FaceRecognitionLicenseInfo licenseInfo = facerecLazyService.Value.LicenseInfo;

                        // A count of zero or below turns the estimator off, while positive counts
                        // leave the setting as configured.
                        if (licenseInfo.AgeEstimator.Available <= 0)
                            face.EstimateAge = false;

                        if (licenseInfo.GenderEstimator.Available <= 0)
                            face.EstimateGender = false;

                        if (licenseInfo.EmotionsEstimator.Available <= 0)
                            face.EstimateEmotions = false;

                        licensedDetectors.Add(face);
                        continue;
                    }
                    catch
                    {
                        // Если не смогли получить информацию о лицензии, то считается, что лицензии разбираются в посте DLL
                        // такое поведение нам подходит
                    }
                }

                licensedDetectors.Add(detector);
            }

            var analyse = analytics.Analyse;

            analytics = analytics with { Analyse = analyse, Detectors = licensedDetectors };
            allowedChannels.Add(channelId, channel with { Analytics = analytics });
        }

        return allowedChannels;
    }
}
