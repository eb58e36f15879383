/*
 * Record carrying a single Password string for a password change request.
 */
namespace TelreRex.Enterprise.SDK.Core;

public record ChangePasswordRequest(string Password);
