using TelreRex.Analytics.Core.Configuration;
using System.Collections.Generic;

namespace TelreRex.Analytics.Core
{
    /// <summary>
    /// Уменьшитель лицензионного количества распознавания функций лиц.
    /// </summary>
    public class FaceLicenseLimiter
    {
        /// <summary>
        /// Keeps every channel and detector; it only switches off age, gender and emotion
        /// estimation when the face recognition licence has no units for them.
        /// </summary>
        public IReadOnlyDictionary<int, Channel> RestrictByLicense(
            IReadOnlyDictionary<int, Channel> channels,
            Lazy<IPersonManagementService> facerecLazyService)
        {
            Dictionary<int, Channel> filteredChannels = new Dictionary<int, Channel>();

            foreach ((int channelId, Channel channel) in channels)
            {
                AnalyticsSettings channelSettings = channel.Analytics;

                // Пересоздание прежде списка под новый.
                List<DetectorSettings> restrictDetectors = new(channelSettings.Detectors.Count);
                foreach (DetectorSettings detector in channelSettings.Detectors)
                {
                    if (detector is FaceRecognizerSettingsBase faceRecognizerSettings)
                    {
                        try
                        {
                            // The service is created lazily at the first face detector. If
                            // creating it or reading the licence throws, the detector is kept as
                            // it is.
                            FaceRecognitionLicenseInfo license = facerecLazyService.Value.LicenseInfo;

                            // Обратить внимание! Т.к. опции влияют на скорость обработки кадра, то необходимо отключить у всех
                            // не лицензированных каналов возможность распознавать: пол, возраст, эмоции.
                            if (!(license.AgeEstimator.Available > 0))
                                faceRecognizerSettings.EstimateAge = false;
                            if (!(license.GenderEstimator.Available > 0))
                                faceRecognizerSettings.EstimateGender = false;
                            if (!(license.EmotionsEstimator.Available > 0))
                                faceRecognizerSettings.EstimateEmotions = false;

                            // The flags were changed on the original settings object, not on a
                            // copy.
                            restrictDetectors.Add(faceRecognizerSettings);
                            continue;
                        }
                        catch
                        {
                            // ignored, т.к. не удалось получить данные лицензии.
                        }
                    }

                    restrictDetectors.Add(detector);
                }

                // На текущий момент у нас нет задач по ограничению каналов, поэтому просто вернём копию.

                AnalyseSettings analyseSettings = channelSettings.Analyse;

                Channel nextChannel = channel with
                {
                    Analytics = channelSettings with
                    {
                        Analyse = analyseSettings,
                        Detectors = restrictDetectors
                    }
                };

                filteredChannels.Add(channelId, nextChannel);
            }

            return filteredChannels;
        }
    }
}
