/*
 * Declares verification of an incoming VerificationEvent in three modes: by person, by car, or by
 * both. Each mode has its own reporter type.
 */
using TelreRex.Integrations.PercoWeb.Interfaces.Reporters;
using TelreRex.Integrations.PercoWeb.Models.Perco;

namespace TelreRex.Integrations.PercoWeb.Interfaces;

public interface IPercoWebVerificationService
{
    /// <summary>
    /// A null result is a distinct outcome from a VerificationResult, so callers must check it
    /// before reading the result.
    /// </summary>
    Task<VerificationResult?> VerifyPersonAsync(
        VerificationEvent verificationEvent,
        IVerifyPersonReporter verifyPersonReporter,
        CancellationToken cancellationToken);

    Task<VerificationResult?> VerifyCarAsync(
        VerificationEvent verificationEvent,
        IVerifyCarReporter verifyCarReporter,
        CancellationToken cancellationToken);

    Task<VerificationResult?> VerifyMixAsync(
        VerificationEvent verificationEvent,
        IVerifyMixReporter verifyMixReporter,
        CancellationToken cancellationToken);
}
