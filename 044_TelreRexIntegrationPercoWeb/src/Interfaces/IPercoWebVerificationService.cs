/*
 * Defines checking a verification event either as a person or as a car, each with its own reporter
 * type, and returns a VerificationResult.
 */
using TelreRex.Integration.PercoWeb.Interfaces.Reporters;
using TelreRex.Integration.PercoWeb.Models.Perco;

namespace TelreRex.Integration.PercoWeb.Interfaces;

public interface IPercoWebVerificationService
{
    Task<VerificationResult> VerifyPersonAsync(
        VerificationEvent verificationEvent,
        IVerifyPersonReporter verifyPersonReporter,
        CancellationToken cancellationToken);

    Task<VerificationResult> VerifyCarAsync(
        VerificationEvent verificationEvent,
        IVerifyCarReporter verifyCarReporter,
        CancellationToken cancellationToken);
}
