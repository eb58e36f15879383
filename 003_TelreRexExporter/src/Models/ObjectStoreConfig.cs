/*
 * Sealed configuration record holding a single Uri named Url.
 */
namespace TelreRex.Exporter.Models;

public sealed record ObjectStoreConfig(Uri Url);
