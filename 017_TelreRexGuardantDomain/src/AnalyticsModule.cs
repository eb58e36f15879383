/*
 * Holds one analytics module entry as a byte number and count.
 */
namespace TelreRex.Guardant.Domain;

public record AnalyticsModule(byte ModuleNumber, byte ModuleCount);
