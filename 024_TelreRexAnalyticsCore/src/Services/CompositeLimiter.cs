/*
 * Applies two license limits in sequence and returns the first limiter's result with only its
 * channel set replaced by the face limiter's output.
 */
using System.Collections.Generic;
using TelreRex.Analytics.Core.Configuration;
using System;

namespace TelreRex.Analytics.Core.Services
{
    public class CompositeLimiter : ILicenseLimiter
    {
        private readonly DominationLicenseLimiter _dominationLicenseLimiter;
        private readonly FaceLicenseLimiter _faceLicenseLimiter;
        private readonly Lazy<IFaceRecognitionService> _facerecService;


        public LicenseRestrictionResult RestrictByLicense(IReadOnlyDictionary<int, Channel> channels, ServerInformation license)
        {
            var dominationLimited = _dominationLicenseLimiter.RestrictByLicense(channels, license);
            // Order matters: the face limiter sees only the channels that survived the domination
            // pass.
            var faceLimited = _faceLicenseLimiter.RestrictByLicense(dominationLimited.Channels, _facerecService);

            return dominationLimited with { Channels = faceLimited };
        }
    }
}
