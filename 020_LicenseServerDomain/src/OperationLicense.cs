/*
 * Immutable licensed count for one named operation.
 */
namespace LicenseServer.Domain;

public record OperationLicense( string Name,
                                uint Count );
