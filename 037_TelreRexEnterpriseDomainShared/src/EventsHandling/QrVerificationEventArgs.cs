/*
 * Immutable record for one QR verification analytics event, holding a timestamp, the text and two
 * outcome flags.
 */
using System.Text.Json.Serialization;

namespace TelreRex.Enterprise.Domain.Shared.EventsHandling;

[JsonDerivedType(typeof(QrVerificationEventArgs), typeDiscriminator: "QrVerification")]
public record QrVerificationEventArgs(
    DateTime Timestamp,
    string Text,
    bool IsRecognized,
    bool IsNotFound
) : IAnalyticsEventArgs;
