/*
 * Applies license limits to channel settings in two passes. The first pass spends module and
 * option counts from the server license. The second pass takes that result and clears face
 * attribute options using the lazily resolved person management service.
 */
using System.Collections.Generic;
using TelreRex.Analytics.Core.Configuration;

namespace TelreRex.Analytics.Core
{
    /// <summary>
    /// Уменьшитель ЛИЦЕНЗИОННОГО количества каналов.
    /// </summary>
    public class CompositeLimiter : ILicenseLimiter
    {
        private readonly DominationLicenseLimiter _dominationLicenseLimiter;
        private readonly FaceLicenseLimiter _faceLicenseLimiter;
        private readonly Lazy<IPersonManagementService> _facerecService;

        public IReadOnlyDictionary<int, Channel> RestrictByLicense(
            IReadOnlyDictionary<int, Channel> channels,
            ServerInformation license)
        {
            channels = _dominationLicenseLimiter.RestrictByLicense(channels, license);
            // This pass only sees channels kept by the first pass. The service is handed over as a
            // Lazy, so it is not resolved here.
            channels = _faceLicenseLimiter.RestrictByLicense(channels, _facerecService);
            return channels;
        }
    }
}
