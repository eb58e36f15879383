/*
 * Converts analytics SDK QR verification data and statuses into their client SDK counterparts.
 */
using System;
using System.Runtime.CompilerServices;
using TelreRex.Client.SDK;

namespace TelreRex.AnalyticsServer
{
    public static class QrVerificationConverters
    {
        public static QrVerificationData Convert(this Analytics.SDK.QrVerificationData data)
        {
            // Null input gives null output, so a missing verification record passes through
            // without an exception.
            if (data == null)
            {
                return null;
            }

            return new QrVerificationData(data.CodeNumber, data.SurName, data.BirthDate, data.Passport,
                data.ExpiredAt);
        }

        /// <summary>
        /// Unlike the other converters, an unlisted status throws `ArgumentOutOfRangeException`
        /// instead of falling back to a default.
        /// </summary>
        public static QrVerificationStatus Convert(this Analytics.SDK.QrVerificationStatus data)
        {
            return data switch
            {
                Analytics.SDK.QrVerificationStatus.Ok => new QrSuccessStatus(),
                Analytics.SDK.QrVerificationStatus.Error => new QrFailStatus(),
                Analytics.SDK.QrVerificationStatus.Expired => new QrExpiredStatus(),
                _ => throw new ArgumentOutOfRangeException(nameof(data), data, null)
            };
        }
    }
}
